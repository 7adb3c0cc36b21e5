/*
 * Turns a progress value into atmosphere by raising the alpha of a full-screen image and, if
 * assigned, the emission rate of a particle system. Awake stores the static Instance and makes the
 * overlay fully transparent, so no darkness shows until UpdateProgress is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AtmosphereController : MonoBehaviour
{
    public static AtmosphereController Instance;

    [Header("Darkness Overlay")]
    public Image darknessOverlay;

    [Header("Particles (Optional)")]
    public ParticleSystem shadowParticles;

    void Awake()
    {
        Instance = this;
        if (darknessOverlay != null)
        {
            Color c = darknessOverlay.color;
            c.a = 0f;
            darknessOverlay.color = c;
        }
    }

    public void UpdateProgress(float progress)
    {
        if (darknessOverlay != null)
        {
            Color c = darknessOverlay.color;
            // Mathf.Lerp clamps progress to 0..1, so 0.5 gives alpha 0.425 and 2 still gives 0.85.
            c.a = Mathf.Lerp(0f, 0.85f, progress); // Max 0.85 darkness
            darknessOverlay.color = c;
        }

        if (shadowParticles != null)
        {
            var emission = shadowParticles.emission;
            // Not clamped: progress 0.5 emits 12.5 particles per second, and 2 emits 50.
            emission.rateOverTime = progress * 25f;
        }
    }
}
