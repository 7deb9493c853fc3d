/*
 * Shows its info text in the shared Tooltip while the pointer is over it and hides it on exit or
 * on a left click. It uses UI pointer events, or mouse events on a collider for 3D objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Tooltipable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [TextArea]
    [SerializeField]
    private string info;

    private bool selected;

    public void SetInfoText(string text) => info = text;

    void Update()
    {
        // Closes only on a click made while this object is hovered.
        if (selected && Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Open();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Close();
    }

    // pour piece 3d
    private void OnMouseEnter()
    {
        Open();
    }
    private void OnMouseExit()
    {
        Close();
    }

    private void Open()
    {
        selected = true;

        Tooltip.Open(info);
    }
    private void Close()
    {
        selected = false;
        Tooltip.Close();
    }
}
