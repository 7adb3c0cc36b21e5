/*
 * Lays out a ScrollRect's active content children in a top-down column and shifts each one by a
 * wave offset that depends on where it currently sits in the viewport. Layout is deferred: Start,
 * OnEnable, OnValidate and the public refresh calls only set a dirty flag. LateUpdate then
 * collects the children, positions them, sizes the content, applies the wave and, when snapping is
 * on, jumps to the first child. Each scroll event reapplies the wave, and when a fast scroll
 * slows, the child nearest the viewport's middle becomes a target that Update eases the content
 * toward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vertical Layout Group with wave effect
/// Creates a wave motion across child elements based on their position within the viewport
/// </summary>
[RequireComponent(typeof(ScrollRect))]
[ExecuteAlways]
public class WavyVerticalLayoutGroup : MonoBehaviour
{
    [Header("Wave Settings")]
    [SerializeField] private AnimationCurve waveCurve = AnimationCurve.EaseInOut(0, 0, 1, 0);
    [SerializeField] private float waveAmplitude = 50f;
    /// <summary>
    /// Multiplies the normalized viewport position before it is clamped to 0..1. At 2, a position
    /// of 0.25 samples the curve at 0.5, and any position from 0.5 up samples it at 1.
    /// </summary>
    [SerializeField] private float waveFrequency = 1f;
    [SerializeField] private bool mirrorWave = false;

    [Header("Layout Settings")]
    [SerializeField] private float spacing = 10f;
    [SerializeField] private bool snapToNearest = false;
    [SerializeField] private float snapSpeed = 10f;

    [Header("Padding")]
    [SerializeField] private int paddingLeft = 10;
    [SerializeField] private int paddingRight = 10;
    [SerializeField] private int paddingTop = 10;
    [SerializeField] private int paddingBottom = 10;

    [Header("Wave Axis")]
    [SerializeField] private RectTransform.Axis waveAxis = RectTransform.Axis.Horizontal;

    private ScrollRect scrollRect;
    private RectTransform contentRect;
    private RectTransform viewportRect;

    /// <summary>
    /// Active children in sibling order, rebuilt only by PerformLayout and indexed by the wave and
    /// snap methods between relayouts.
    /// </summary>
    private List<RectTransform> children = new List<RectTransform>();

    private bool isSnapping;
    /// <summary>
    /// The content anchoredPosition.y that SnapToTarget eases toward, already clamped to
    /// 0..maxScroll.
    /// </summary>
    private float targetSnapPosition;
    /// <summary>
    /// Kept after the drag slows, so OnScroll can tell that a fast scroll has just ended.
    /// </summary>
    private Vector2 lastVelocity;
    private bool isInitialized = false;
    /// <summary>
    /// Set by many entry points and consumed once in LateUpdate, so several changes in one frame
    /// cause a single relayout.
    /// </summary>
    private bool layoutDirty = false;

    void Start()
    {
        if (Application.isPlaying)
        {
            InitializeComponents();
        }
        if (Application.isPlaying)
        {
            if (!isInitialized)
            {
                InitializeComponents();
            }

            layoutDirty = true;
        }
    }

    void LateUpdate()
    {
        if (Application.isPlaying && layoutDirty)
        {
            // Clearing the flag before PerformLayout means a request raised during the layout is
            // handled in the next frame.
            layoutDirty = false;
            PerformLayout();
        }
    }

    void InitializeComponents()
    {
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Debug.LogError("ScrollRect component not found!");
            return;
        }

        if (scrollRect.content != null)
        {
            contentRect = scrollRect.content;
        }
        else
        {
            Debug.LogError("ScrollRect needs a Content RectTransform!");
            return;
        }

        if (scrollRect.viewport != null)
        {
            viewportRect = scrollRect.viewport;
        }
        else
        {
            // Without a viewport, this object's own RectTransform is treated as the visible area.
            viewportRect = GetComponent<RectTransform>();
        }

        isInitialized = true;
    }

    void Update()
    {
        if (!Application.isPlaying) return;
        if (!isInitialized) return;

        if (snapToNearest && isSnapping)
        {
            SnapToTarget();
        }
    }

    /// <summary>
    /// OnDisable removes the same listener, so re-enabling does not register OnScroll twice.
    /// </summary>
    void OnEnable()
    {
        if (Application.isPlaying)
        {
            if (scrollRect == null)
            {
                InitializeComponents();
            }

            if (scrollRect != null)
            {
                scrollRect.onValueChanged.AddListener(OnScroll);
            }
            layoutDirty = true;
        }
    }

    void OnDisable()
    {
        if (Application.isPlaying && scrollRect != null)
        {
            scrollRect.onValueChanged.RemoveListener(OnScroll);
        }
    }

    void OnScroll(Vector2 position)
    {
        if (!isInitialized || scrollRect == null) return;

        // Above 0.1 the content is still moving, so any snap is cancelled and the velocity is
        // remembered. The first slow event after a remembered fast one starts snapping.
        if (scrollRect.velocity.magnitude > 0.1f)
        {
            isSnapping = false;
            lastVelocity = scrollRect.velocity;
        }
        else if (snapToNearest && !isSnapping && lastVelocity.magnitude > 0.1f)
        {
            StartSnapping();
        }

        UpdateWavePositions();
    }

    public void UpdateLayout()
    {
        if (Application.isPlaying)
        {
            layoutDirty = true;
        }
    }

    void PerformLayout()
    {
        if (!isInitialized || contentRect == null) return;

        children.Clear();
        for (int i = 0; i < contentRect.childCount; i++)
        {
            RectTransform child = contentRect.GetChild(i) as RectTransform;
            // Inactive children and children without a RectTransform are left out and keep their
            // positions.
            if (child != null && child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }

        // With no active children the content keeps its previous size.
        if (children.Count == 0) return;

        LayoutChildren();
        UpdateWavePositions();

        if (snapToNearest && children.Count > 0)
        {
            SnapToNearestImmediate();
        }
    }

    void LayoutChildren()
    {
        if (children.Count == 0 || contentRect == null) return;

        // Sắp xếp các element theo chiều dọc
        float currentY = paddingTop;
        float maxWidth = 0f;

        // Example: paddingTop 10, two children 100 high, spacing 10. Child 0 gets y -60, child 1
        // gets -170, and currentY ends at 230, which becomes the content height when paddingBottom
        // is 10.
        for (int i = 0; i < children.Count; i++)
        {
            RectTransform child = children[i];
            child.anchorMin = new Vector2(0.0f, 1.0f);
            child.anchorMax = new Vector2(0.0f, 1.0f);
            // With top-left anchors and a top-centre pivot, x sets the child's horizontal centre
            // paddingLeft from the left edge, and negative y moves it down from the top.
            child.pivot = new Vector2(0.5f, 1.0f);

            // Lấy chiều cao của element
            float childHeight = Mathf.Max(child.rect.height, child.sizeDelta.y);
            // A child reporting no height is given 100 so later children still move down.
            if (childHeight <= 0) childHeight = 100f;

            // ĐẶT POSITION Y CỦA ELEMENT - ĐÂY LÀ DÒNG QUAN TRỌNG
            float positionY = -currentY - childHeight * 0.5f;
            child.anchoredPosition = new Vector2(paddingLeft, positionY);

            // Cập nhật vị trí Y cho element tiếp theo
            currentY += childHeight + spacing;

            // Tính max width
            float childWidth = Mathf.Max(child.rect.width, child.sizeDelta.x);
            if (childWidth > maxWidth) maxWidth = childWidth;
        }

        // Trừ spacing thừa ở cuối
        currentY += paddingBottom - spacing;

        // Đảm bảo không âm
        if (currentY < 0) currentY = 0;

        // Tính kích thước content
        float contentWidth = maxWidth + paddingLeft + paddingRight;

        // CẬP NHẬT KÍCH THƯỚC CONTENT
        contentRect.sizeDelta = new Vector2(contentWidth, currentY);
    }

    void UpdateWavePositions()
    {
        if (children.Count == 0 || contentRect == null || viewportRect == null) return;

        float viewportHeight = viewportRect.rect.height;
        if (viewportHeight <= 0) return;

        float viewportHalfHeight = viewportHeight * 0.5f;
        Vector2 contentPos = contentRect.anchoredPosition;

        for (int i = 0; i < children.Count; i++)
        {
            RectTransform child = children[i];
            if (child == null) continue;

            // Tính normalized position trong viewport
            float normalizedY = (child.anchoredPosition.y + contentPos.y + viewportHalfHeight) / viewportHeight;
            // The child's y plus the content scroll, shifted by half the viewport and divided by
            // its height. For example, with a 400 viewport, child y -60 and scroll 0 the result is
            // (-60 + 200) / 400 = 0.35, before frequency and clamping.
            normalizedY = Mathf.Clamp01(normalizedY * waveFrequency);

            // Lấy offset từ curve
            float waveOffset = waveCurve.Evaluate(normalizedY) * waveAmplitude;

            // Odd-indexed children get the negated offset, so neighbours swing to opposite sides.
            if (mirrorWave && i % 2 == 1)
            {
                waveOffset = -waveOffset;
            }

            // Áp dụng wave với POSITION ĐÃ ĐƯỢC TÍNH TRONG LayoutChildren
            Vector2 anchoredPos = child.anchoredPosition;

            // Horizontal mode overwrites x with paddingLeft plus the offset, so repeated calls do
            // not accumulate.
            if (waveAxis == RectTransform.Axis.Horizontal)
            {
                // Wave theo chiều ngang (dịch trái/phải)
                anchoredPos.x = paddingLeft + waveOffset;
            }
            else
            {
                // Wave theo chiều dọc (dịch lên/xuống)
                // Lấy Y cơ bản từ LayoutChildren: -paddingTop - chiều cao cha - ... - chiều cao element
                // Ở đây ta áp dụng thêm wave offset
                float baseY = -paddingTop - GetChildrenHeightSum(i) - (i * spacing) - child.rect.height * 0.5f;
                // The base Y is rebuilt from the summed heights of earlier children and the
                // spacing rather than read back, so offsets do not pile up across calls.
                anchoredPos.y = baseY + waveOffset;
            }

            child.anchoredPosition = anchoredPos;
        }
    }

    /// <summary>
    /// Sums the heights of the children before upToIndex, each taken as the larger of rect height
    /// and sizeDelta.y, as LayoutChildren does. Index 0 gives 0.
    /// </summary>
    float GetChildrenHeightSum(int upToIndex)
    {
        float sum = 0f;
        for (int i = 0; i < upToIndex && i < children.Count; i++)
        {
            if (children[i] != null)
            {
                sum += Mathf.Max(children[i].rect.height, children[i].sizeDelta.y);
            }
        }
        return sum;
    }

    /// <summary>
    /// Picks the child whose y plus scroll plus half the viewport height is closest to zero,
    /// keeping the earlier child on ties, and turns it into a clamped target scroll.
    /// </summary>
    void StartSnapping()
    {
        if (children.Count == 0 || viewportRect == null) return;

        float viewportCenterY = viewportRect.rect.height * 0.5f;
        float minDistance = float.MaxValue;
        int nearestIndex = 0;

        for (int i = 0; i < children.Count; i++)
        {
            RectTransform child = children[i];
            if (child == null) continue;

            float childCenterY = child.anchoredPosition.y + contentRect.anchoredPosition.y + viewportCenterY;
            float distance = Mathf.Abs(childCenterY);

            if (distance < minDistance)
            {
                minDistance = distance;
                nearestIndex = i;
            }
        }

        if (nearestIndex >= 0 && nearestIndex < children.Count)
        {
            // Example: child y -460 and viewport 400 give 460 - 200 = 260. With content 1000 high,
            // that is clamped to 0..600.
            float snapPos = -children[nearestIndex].anchoredPosition.y - viewportCenterY;
            float maxScroll = Mathf.Max(0, contentRect.sizeDelta.y - viewportRect.rect.height);
            snapPos = Mathf.Clamp(snapPos, 0, maxScroll);

            targetSnapPosition = snapPos;
            isSnapping = true;
        }
    }

    /// <summary>
    /// Runs each Update while isSnapping. Lerp with deltaTime*snapSpeed closes a fraction of the
    /// gap per frame; at snapSpeed 10 and 60 fps that is about a sixth.
    /// </summary>
    void SnapToTarget()
    {
        if (contentRect == null) return;

        float currentY = contentRect.anchoredPosition.y;
        float targetY = Mathf.Lerp(currentY, targetSnapPosition, Time.deltaTime * snapSpeed);

        contentRect.anchoredPosition = new Vector2(
            contentRect.anchoredPosition.x,
            targetY
        );

        // Within 0.1 the position is set exactly and the ScrollRect velocity is zeroed, so inertia
        // does not pull the content away again.
        if (Mathf.Abs(targetY - targetSnapPosition) < 0.1f)
        {
            contentRect.anchoredPosition = new Vector2(
                contentRect.anchoredPosition.x,
                targetSnapPosition
            );
            isSnapping = false;

            if (scrollRect != null)
            {
                scrollRect.velocity = Vector2.zero;
            }
        }

        UpdateWavePositions();
    }

    /// <summary>
    /// Used after a relayout when snapping is on. It jumps to the first child with the same formula
    /// and clamp as StartSnapping, with no easing.
    /// </summary>
    void SnapToNearestImmediate()
    {
        if (children.Count == 0 || viewportRect == null || contentRect == null) return;

        float viewportCenterY = viewportRect.rect.height * 0.5f;

        RectTransform firstChild = children[0];
        if (firstChild == null) return;

        float snapPos = -firstChild.anchoredPosition.y - viewportCenterY;
        float maxScroll = Mathf.Max(0, contentRect.sizeDelta.y - viewportRect.rect.height);
        snapPos = Mathf.Clamp(snapPos, 0, maxScroll);

        contentRect.anchoredPosition = new Vector2(
            contentRect.anchoredPosition.x,
            snapPos
        );
    }

    /// <summary>
    /// Outside play mode nothing is marked dirty, so inspector edits take effect only at play time.
    /// </summary>
    void OnValidate()
    {
        if (Application.isPlaying)
        {
            layoutDirty = true;
        }
    }

    /// <summary>
    /// The wave setters reapply the offsets at once without a relayout, since only the wave
    /// changes.
    /// </summary>
    public void SetWaveCurve(AnimationCurve curve)
    {
        if (curve != null)
        {
            waveCurve = curve;
            if (Application.isPlaying)
            {
                UpdateWavePositions();
            }
        }
    }

    public void SetWaveAmplitude(float amplitude)
    {
        waveAmplitude = amplitude;
        if (Application.isPlaying)
        {
            UpdateWavePositions();
        }
    }

    public void SetWaveFrequency(float frequency)
    {
        waveFrequency = frequency;
        if (Application.isPlaying)
        {
            UpdateWavePositions();
        }
    }

    public void SetMirrorWave(bool mirror)
    {
        mirrorWave = mirror;
        if (Application.isPlaying)
        {
            UpdateWavePositions();
        }
    }

    /// <summary>
    /// Disabling also stops a snap in progress, because Update checks this flag every frame.
    /// </summary>
    public void SetSnapEnabled(bool enabled)
    {
        snapToNearest = enabled;
    }

    public void RefreshLayout()
    {
        if (Application.isPlaying)
        {
            layoutDirty = true;
        }
    }

    public void AddChild(GameObject childObject)
    {
        // Ignored until initialization has found contentRect.
        if (childObject != null && contentRect != null)
        {
            childObject.transform.SetParent(contentRect, false);
            RefreshLayout();
        }
    }

    public void RemoveChild(GameObject childObject)
    {
        if (childObject != null)
        {
            // Destroy takes effect only at the end of the frame, after this frame's relayout in
            // LateUpdate, so the child is detached first.
            childObject.transform.SetParent(null);
            Destroy(childObject);
            RefreshLayout();
        }
    }

    public void ClearChildren()
    {
        if (contentRect != null)
        {
            // Iterating backwards keeps the indices valid as RemoveChild detaches each child.
            for (int i = contentRect.childCount - 1; i >= 0; i--)
            {
                RemoveChild(contentRect.GetChild(i).gameObject);
            }
            RefreshLayout();
        }
    }
}
