/*
 * Turns its object into a solid-colour backdrop that spans the parent's full width and is
 * extraHeight units tall, centred on the parent's vertical middle, adding an Image if none exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class InfiniteBlackBackground : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Color backgroundColor = Color.black;
    [SerializeField] private float extraHeight = 20000f; 

    private RectTransform rectTransform;
    private Image backgroundImage;
    private Canvas parentCanvas;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        backgroundImage = GetComponent<Image>();

        if (backgroundImage == null)
        {
            backgroundImage = gameObject.AddComponent<Image>();
        }

        SetupBackground();
    }

    void Start()
    {
        // Moving to first sibling draws it behind every other child under the same parent.
        transform.SetAsFirstSibling();
        parentCanvas = GetComponentInParent<Canvas>();
    }

    private void SetupBackground()
    {
        backgroundImage.color = backgroundColor;
        rectTransform.anchorMin = new Vector2(0, 0.5f);
        rectTransform.anchorMax = new Vector2(1, 0.5f);
        rectTransform.pivot = new Vector2(0.5f, 0.5f); 
        rectTransform.anchoredPosition = Vector2.zero;
        // With anchors spanning 0 to 1 horizontally, a zero x size matches the parent width
        // exactly; with both vertical anchors at 0.5, y is the absolute height.
        rectTransform.sizeDelta = new Vector2(0, extraHeight); 
        rectTransform.localScale = Vector3.one;
    }

    void OnValidate()
    {
        if (backgroundImage != null)
        {
            backgroundImage.color = backgroundColor;
        }
    }
}
