/*
 * A single tooltip panel that follows the mouse. Open and Close are static and act on the instance
 * that awoke last, doing nothing when there is none. Update also runs in edit mode, and each frame
 * it caps the panel's width and keeps the panel inside the canvas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class Tooltip : MonoBehaviour
{
    [SerializeField]
    private RectTransform tooltipPanel;
    [SerializeField]
    private RectTransform canvasPanel;
    [SerializeField]
    private TextMeshProUGUI tooltipText;
    [SerializeField]
    private LayoutElement layoutElement;
    [SerializeField]
    private float preferredWidthLimit;

    [SerializeField]
    private Vector3 tooltipPosOffset;

    #region Singleton
    private static Tooltip instance;
    private bool isTooltipOpened = false;
    public static Tooltip Instance => instance;
    public static bool IsTooltipOpened => instance != null && instance.isTooltipOpened;
    #endregion

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Close();
        // Resets the cursor to the system default.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    void Update()
    {
        layoutElement.preferredWidth = preferredWidthLimit;
        float textSize = tooltipText.preferredWidth;
        // The width limit applies only once the text is wider than it; shorter text keeps its
        // natural width.
        layoutElement.enabled = textSize > preferredWidthLimit;
        
        // Dividing screen pixels by the canvas scale gives canvas units: at scale 2, a mouse at
        // (800, 600) becomes (400, 300) before the offset is added.
        Vector3 relativePos = Input.mousePosition / canvasPanel.localScale.x;
        relativePos += tooltipPosOffset;

        if (relativePos.x < 0)
        {
            relativePos.x = 0;
        }
        if (relativePos.y < 0)
        {
            relativePos.y = 0;
        }
        // Pushes the panel back inside the right edge: a 200-wide panel at x 850 on a 960-wide
        // canvas moves to x 760.
        if (relativePos.x + tooltipPanel.rect.width > canvasPanel.rect.width)
        {
            relativePos.x = canvasPanel.rect.width - tooltipPanel.rect.width;
        }
        if (relativePos.y + tooltipPanel.rect.height > canvasPanel.rect.height)
        {
            relativePos.y = canvasPanel.rect.height - tooltipPanel.rect.height;
        }
        
        tooltipPanel.anchoredPosition = relativePos;
    }

    public static void Open(string text)
    {
        if (!instance) return;

        instance.isTooltipOpened = true;
        instance.tooltipPanel.gameObject.SetActive(true);
        instance.tooltipText.text = text;
    }

    public static void Close()
    {
        if (!instance) return;

        instance.isTooltipOpened = false;
        instance.tooltipPanel.gameObject.SetActive(false);
    }

    void OnApplicationFocus(bool focus)
    {
        // Hides the tooltip when the application loses focus.
        if (!focus)
        {
            Close();
        }
    }
}
