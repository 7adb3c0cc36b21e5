// Stand-in for Unity's 2D physics (UnityEngine), plain: a Dynamic Rigidbody2D with an enabled collider
// falls under gravity and rests on top of the collider it meets; both get OnCollisionEnter2D, then
// OnCollisionStay2D each frame they touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1f, gravityScale = 1f, linearDamping, angularDamping;
        public Vector2 linearVelocity;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual Vector2 Size { get { return Vector2.zero; } }
        public Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Size); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size { get { return size; } }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) { return EngineHost.Layers.IndexOf(layerName); }
    }

    internal static class Physics2D
    {
        internal const float Gravity = -9.81f;
        internal static HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();

        internal static void Simulate(float dt)
        {
            var colliders = EngineHost.Live().SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
            var touching = new HashSet<Tuple<Collider2D, Collider2D>>();
            // Only Dynamic bodies move, so a Kinematic body stays put here, although Unity moves
            // it by its velocity.
            foreach (Collider2D own in colliders.Where(c => c.GetComponent<Rigidbody2D>()?.bodyType == RigidbodyType2D.Dynamic).OrderBy(c => c.transform.position.y))
            {
                Rigidbody2D body = own.GetComponent<Rigidbody2D>();
                Vector2 v = body.linearVelocity;
                v.y += Gravity * body.gravityScale * dt;
                v = v * (1f / (1f + dt * body.linearDamping));
                own.transform.position += (Vector3)(v * dt);
                foreach (Collider2D other in colliders.Where(c => c.gameObject != own.gameObject))
                {
                    Bounds a = own.bounds, b = other.bounds;
                    if (b.center.y > a.center.y) continue;
                    if (Math.Abs(a.center.x - b.center.x) >= a.extents.x + b.extents.x) continue;
                    if (Math.Abs(a.center.y - b.center.y) >= a.extents.y + b.extents.y + 0.001f) continue;
                    Vector3 p = own.transform.position;
                    own.transform.position = new Vector3(p.x, b.max.y + a.extents.y - own.offset.y, p.z);
                    // Both velocity axes are cleared on landing, so sideways motion stops, unlike
                    // Unity, which keeps it subject to friction.
                    v = Vector2.zero;
                    touching.Add(own.GetHashCode() < other.GetHashCode() ? Tuple.Create(own, other) : Tuple.Create(other, own));
                }
                body.linearVelocity = v;
            }
            foreach (var pair in touching)
            {
                string message = contacts.Contains(pair) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                Notify(pair.Item1, pair.Item2, message);
                Notify(pair.Item2, pair.Item1, message);
            }
            contacts = touching;
        }

        private static void Notify(Collider2D own, Collider2D other, string message)
        {
            var collision = new Collision2D { gameObject = other.gameObject, collider = other };
            foreach (Behaviour b in own.gameObject.components.OfType<Behaviour>().Where(b => b.enabled).ToList()) EngineHost.Send(b, message, collision);
        }
    }
}
