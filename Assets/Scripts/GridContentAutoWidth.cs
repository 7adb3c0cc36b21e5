/*
 * Keeps a content RectTransform exactly as wide as its grid's columns need, recomputing the width
 * at Start and whenever children are added or removed; the height is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class GridContentAutoWidth : MonoBehaviour
{
    public GridLayoutGroup grid;
    private RectTransform rect;

    void Awake()
    {
        if (grid == null)
            grid = GetComponent<GridLayoutGroup>();
        rect = GetComponent<RectTransform>();
    }

    void Start()
    {
        UpdateWidth();
    }

    void OnTransformChildrenChanged()
    {
        UpdateWidth();
    }

    public void UpdateWidth()
    {
        if (grid == null || rect == null) return;

        int childCount = rect.childCount;
        if (childCount == 0)
        {
            rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
            return;
        }

        int cells = 1;
        if (grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            cells = Mathf.Min(grid.constraintCount, childCount);
        }
        else if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            // With a fixed row count, columns are children divided by rows, rounded up: 7 children
            // in 3 rows give 3 columns; a count below 1 is treated as 1.
            cells = Mathf.CeilToInt((float)childCount / Mathf.Max(1, grid.constraintCount));
        }
        else
        {
            cells = childCount;
        }

        // Example: padding 10 + 10, three 100-wide cells and spacing 5 give 20 + 300 + 10 = 330.
        float width = grid.padding.left + grid.padding.right
            + cells * grid.cellSize.x
            + (cells - 1) * grid.spacing.x;

        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
    }
}
