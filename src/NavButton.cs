/*
 * Forwards pointer enter, click and exit on this UI object to UnityEvents assigned in the
 * inspector, so hover and click reactions can be wired up without code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class NavButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    [SerializeField] private UnityEvent m_OnMouseExit;
    [SerializeField] private UnityEvent m_OnMouseOver;
    [SerializeField] private UnityEvent m_OnMouseClick;

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_OnMouseOver.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        m_OnMouseClick.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_OnMouseExit.Invoke();
    }
}
