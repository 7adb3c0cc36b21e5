using UnityEngine;
using TMPro;

// This script ensures the Sprite has the SpriteRenderer component for size changes to work
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFollowTextSize : MonoBehaviour
{
    // Assign your 3D Text object here. Must be TextMeshPro (TMP).
    public TextMeshPro textTarget;

    // Add padding (e.g., 1.1 = 10% larger than text)
    public float sizeModifier = 1.1f;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateSpriteSize();
    }

    // Resize the sprite every frame to follow the text
    void Update()
    {
        UpdateSpriteSize();
    }

    private void UpdateSpriteSize()
    {
        if (textTarget == null || spriteRenderer.sprite == null)
        {
            return;
        }

        // Get the text's total size (in local coordinates)
        Bounds textBounds = textTarget.bounds;

        // Calculate the target size (text size + padding)
        Vector2 targetSize = textBounds.size * sizeModifier;

        // CRITICAL: Set the Draw Mode and Size
        spriteRenderer.drawMode = SpriteDrawMode.Sliced;
        // The size is only applied in Sliced or Tiled draw mode, so the mode is set first.
        spriteRenderer.size = targetSize;
    }
}
