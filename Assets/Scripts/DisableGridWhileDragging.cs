/*
 * Switches a GridLayoutGroup off for the span of a drag and back on when the drag ends, so the
 * grid does not rearrange children mid-drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DisableGridWhileDragging : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public GridLayoutGroup grid;

    void Start()
    {
        if (grid == null)
            grid = GetComponentInChildren<GridLayoutGroup>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (grid != null)
            grid.enabled = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (grid != null)
        {
            grid.enabled = true;
            // Forces the layout to settle immediately instead of waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(grid.GetComponent<RectTransform>());
        }
    }
}
