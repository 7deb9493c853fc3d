/*
 * A tab button that passes pointer enter, exit and click events to its TabGroup, which sets its
 * background sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabElementButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    TabGroup tabGroup;
    Image background;

    public void OnPointerClick(PointerEventData eventData)
    {
        tabGroup.OnTabSelected(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        tabGroup.OnTabEnter(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tabGroup.OnTabExit(this);
    }

    public void SetBackground(Sprite sprite)
    {
        background.sprite = sprite;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The Image is fetched here, so SetBackground works only after Start has run; the button
        // then registers with its group.
        background = GetComponent<Image>();
        tabGroup.Subscribe(this);
    }

}
