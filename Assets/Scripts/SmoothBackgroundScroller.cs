/*
 * Moves listed UI elements and sprites downward in steps: each TriggerScroll call lowers a running
 * target offset, and Update eases every object's y toward its start position plus that offset.
 * Start records each object's starting y, and positions are matched by index, so the lists must be
 * filled before Start and keep their order afterward. Horizontal and depth coordinates are left
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmoothBackgroundScroller : MonoBehaviour
{
    [Header("تنظیمات اسکرول UI (اختیاری)")]
    [Tooltip("لیستی از RectTransform های UI که می‌خواهید حرکت کنند.")]
    [SerializeField] private List<RectTransform> targetRectTransforms = new List<RectTransform>();
    [Tooltip("مقداری که عکس‌های UI در هر بار کلیک به پایین حرکت می‌کنند (بر حسب پیکسل).")]
    [SerializeField] private float uiScrollAmount = 100f;

    [Header("تنظیمات اسکرول Sprite ها (اختیاری)")]
    [Tooltip("لیستی از SpriteRenderer ها که همراه با پس‌زمینه حرکت می‌کنند.")]
    [SerializeField] private List<SpriteRenderer> targetSpriteRenderers = new List<SpriteRenderer>();
    [Tooltip("مقداری که Sprite ها در هر بار کلیک به پایین حرکت می‌کنند (بر حسب واحد یونیتی).")]
    [SerializeField] private float worldScrollAmount = 2f;

    [Header("تنظیمات کلی")]
    [Tooltip("سرعت حرکت نرم. عدد بالاتر به معنی حرکت سریع‌تر است.")]
    [SerializeField] private float scrollSpeed = 5f;

    /// <summary>
    /// Starting y for each entry, index-aligned with targetRectTransforms; a null entry stores 0 so
    /// later indexes stay aligned.
    /// </summary>
    private List<float> initialUiYPositions = new List<float>();
    private List<float> initialSpriteYPositions = new List<float>();
    /// <summary>
    /// Decreases by uiScrollAmount on each trigger and is never reset here.
    /// </summary>
    private float totalUiScrollOffset = 0f;
    private float totalWorldScrollOffset = 0f;

    void Start()
    {
        if (targetRectTransforms != null && targetRectTransforms.Count > 0)
        {
            foreach (var rectTransform in targetRectTransforms)
            {
                initialUiYPositions.Add(rectTransform != null ? rectTransform.anchoredPosition.y : 0f);
            }
        }
        if (targetSpriteRenderers != null && targetSpriteRenderers.Count > 0)
        {
            foreach (var spriteRend in targetSpriteRenderers)
            {
                initialSpriteYPositions.Add(spriteRend != null ? spriteRend.transform.position.y : 0f);
            }
        }
    }

    void Update()
    {
        if (targetRectTransforms != null && targetRectTransforms.Count > 0)
        {
            for (int i = 0; i < targetRectTransforms.Count; i++)
            {
                RectTransform currentRectTransform = targetRectTransforms[i];
                if (currentRectTransform != null)
                {
                    // The target is absolute, so triggers stack: after three clicks at 100 pixels,
                    // an element that started at y 50 heads for -250.
                    float targetY = initialUiYPositions[i] + totalUiScrollOffset;
                    Vector2 currentPos = currentRectTransform.anchoredPosition;
                    // Each frame moves a fixed share of the remaining gap, so motion slows as it
                    // nears the target; at speed 5 and 60 fps the share is about 8%.
                    float newY = Mathf.Lerp(currentPos.y, targetY, scrollSpeed * Time.deltaTime);
                    currentRectTransform.anchoredPosition = new Vector2(currentPos.x, newY);
                }
            }
        }

        if (targetSpriteRenderers != null && targetSpriteRenderers.Count > 0)
        {
            for (int i = 0; i < targetSpriteRenderers.Count; i++)
            {
                SpriteRenderer currentSprite = targetSpriteRenderers[i];
                if (currentSprite != null)
                {
                    // Sprites are moved by world-space y, while the UI list is moved by anchored
                    // position.
                    float targetY = initialSpriteYPositions[i] + totalWorldScrollOffset;
                    Vector3 currentPos = currentSprite.transform.position;
                    float newY = Mathf.Lerp(currentPos.y, targetY, scrollSpeed * Time.deltaTime);
                    currentSprite.transform.position = new Vector3(currentPos.x, newY, currentPos.z);
                }
            }
        }
    }

    public void TriggerScroll()
    {
        if (targetRectTransforms != null && targetRectTransforms.Count > 0)
        {
            // An offset changes only when its list has entries, so an empty list keeps its offset
            // at zero.
            totalUiScrollOffset -= uiScrollAmount;
        }
        if (targetSpriteRenderers != null && targetSpriteRenderers.Count > 0)
        {
            totalWorldScrollOffset -= worldScrollAmount;
        }
        Debug.Log("Scroll triggered for all elements!");
    }
}
