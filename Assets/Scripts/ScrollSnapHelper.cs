/*
 * When the user ends a drag on the ScrollRect, animates the vertical scroll toward the content
 * child whose y position is nearest the content's offset. The item list is captured once at Start,
 * so children added later are not snap targets. A new drag end stops any snap still running and
 * starts a fresh one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapHelper : MonoBehaviour, IEndDragHandler
{
    [Tooltip("آبجکتی که آیتم‌ها داخل آن قرار دارند و اسکریپت Wavy... روی آن است")]
    public RectTransform contentPanel;
    [Tooltip("سرعت انیمیشن Snap شدن")]
    public float snapSpeed = 10f;
    
    private ScrollRect _scrollRect;
    private List<RectTransform> _items = new List<RectTransform>();
    private bool _isSnapping = false;
    private Coroutine _snappingCoroutine;

    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        if (contentPanel == null)
        {
            contentPanel = _scrollRect.content;
        }

        for (int i = 0; i < contentPanel.childCount; i++)
        {
            _items.Add(contentPanel.GetChild(i).GetComponent<RectTransform>());
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_items.Count > 0)
        {
            if (_snappingCoroutine != null) StopCoroutine(_snappingCoroutine);
            _snappingCoroutine = StartCoroutine(SnapToClosest());
        }
    }

    System.Collections.IEnumerator SnapToClosest()
    {
        _isSnapping = true;
        float minDistance = float.MaxValue;
        int closestIndex = -1;

        // Negating the content's anchored y gives its scroll offset the same sign as the item
        // positions it is compared with.
        float contentY = -contentPanel.anchoredPosition.y;

        for (int i = 0; i < _items.Count; i++)
        {
            float distance = Mathf.Abs(_items[i].anchoredPosition.y - contentY);
            if (distance < minDistance)
            {
                minDistance = distance;
                closestIndex = i;
            }
        }

        float targetPosition = -_items[closestIndex].anchoredPosition.y;

        float contentHeight = contentPanel.rect.height;
        float viewportHeight = _scrollRect.viewport.rect.height;
        float scrollableHeight = contentHeight - viewportHeight;
        // Content no taller than the viewport cannot scroll, so there is nothing to snap to and
        // the division below never sees zero.
        if (scrollableHeight <= 0)
        {
            _isSnapping = false;
            yield break;
        }
        // Normalized position 1 is the top; for example, a target 150 units into 600 scrollable
        // units gives 1 - 0.25 = 0.75.
        float targetNormalizedPos = Mathf.Clamp01(1f - targetPosition / scrollableHeight);

        while (Mathf.Abs(_scrollRect.verticalNormalizedPosition - targetNormalizedPos) > 0.001f)
        {
            // Each frame closes a fixed fraction of the remaining gap, easing out; at snapSpeed 10
            // and 60 fps that is about a sixth per frame.
            _scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollRect.verticalNormalizedPosition, targetNormalizedPos, snapSpeed * Time.deltaTime);
            yield return null;
        }
        _scrollRect.verticalNormalizedPosition = targetNormalizedPos;
        _isSnapping = false;
    }
}
