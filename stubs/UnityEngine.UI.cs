// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): events,
// Image, Button (a click only where interactable), Slider, Canvas, GridLayoutGroup, LayoutRebuilder,
// ScrollRect and the drag handlers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy with its own listener list, as each instantiated object has its own events.</summary>
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>(listeners);
            return copy;
        }

        public void RemoveAllListeners() { listeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Canvas : Behaviour { }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    /// <summary>Lays out its children in cells, row by row, while enabled.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public RectOffset padding = new RectOffset();
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        private void LateUpdate() { SetLayout(); }

        /// <summary>
        /// Cells here always run left to right from the top-left corner, and the layout is redone
        /// every LateUpdate. Unity's GridLayoutGroup also offers a start corner, a start axis and
        /// child alignment, and it rebuilds only when its layout is marked dirty.
        /// </summary>
        internal void SetLayout()
        {
            var rect = (RectTransform)transform;
            var cells = rect.children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToList();
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt((float)cells.Count / Mathf.Max(1, constraintCount))
                : Mathf.Max(1, (int)((rect.rect.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)));
            for (int i = 0; i < cells.Count; i++)
            {
                int column = i % Mathf.Max(1, columns), row = i / Mathf.Max(1, columns);
                cells[i].anchorMin = cells[i].anchorMax = new Vector2(0, 1);
                cells[i].pivot = new Vector2(0.5f, 0.5f);
                cells[i].sizeDelta = cellSize;
                cells[i].anchoredPosition = new Vector2(padding.left + column * (cellSize.x + spacing.x) + cellSize.x / 2,
                    -(padding.top + row * (cellSize.y + spacing.y) + cellSize.y / 2));
            }
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Only enabled grids on the root's own object are laid out here. Unity rebuilds every
            // layout component under the root, children included.
            foreach (GridLayoutGroup grid in layoutRoot.gameObject.components.OfType<GridLayoutGroup>().Where(g => g.enabled)) grid.SetLayout();
        }
    }

    /// <summary>A vertical scroll view: content moves within its viewport, never past its ends.</summary>
    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        /// <summary>
        /// Nothing in this stub applies or decays velocity. In Unity's ScrollRect, with inertia on,
        /// velocity keeps the content moving after a drag.
        /// </summary>
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        private float Scrollable
        {
            get { return content.rect.height - (viewport != null ? viewport : (RectTransform)transform).rect.height; }
        }

        /// <summary>1 with the content at its top, 0 at its bottom.</summary>
        public float verticalNormalizedPosition
        {
            get { return Scrollable <= 0 ? 1f : 1f - content.anchoredPosition.y / Scrollable; }
            set
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1f - value) * Mathf.Max(0, Scrollable));
                onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
            }
        }

        internal void Move(float dy)
        {
            // Moves are clamped hard at the ends. Unity's default elastic movement lets content
            // overshoot and spring back.
            float y = Mathf.Clamp(content.anchoredPosition.y + dy, 0, Mathf.Max(0, Scrollable));
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
            onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
        }
    }
}
