/*
 * Animates a list of UI selectables with DOTween, scaling one up when it is selected and back to
 * its original scale when it is deselected. Awake records each starting scale and attaches
 * EventTrigger entries. OnEnable restores the recorded scales, and OnDisable finishes any running
 * tweens.
 */
using System.Collections.Generic;
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuEventSystemHandler : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private List<Selectable> m_Selectables = new List<Selectable>();

    [Header("Animations")]
    [SerializeField] 
    protected float m_SelectedAnimationScale = 1.05f;
    
    [SerializeField] 
    protected float m_ScaleDuration = 0.2f;
    
    protected Dictionary<Selectable, Vector3> m_Scales = new Dictionary<Selectable, Vector3>();
    protected Tween m_ScaleUpTween;
    protected Tween m_ScaleDownTween;

    public virtual void Awake()
    {
        foreach (Selectable selectable in m_Selectables)
        {
            AddSelectionListeners(selectable);
            
            // Each selectable may appear only once in the list, since Dictionary.Add throws on a
            // duplicate key.
            m_Scales.Add(selectable, selectable.transform.localScale);
        }
    }

    public virtual void OnEnable()
    {
        for (int i = 0; i < m_Selectables.Count; i++)
        {
            // Restores the recorded scale so an element left enlarged when the menu closed starts
            // at normal size.
            m_Selectables[i].transform.localScale = m_Scales[m_Selectables[i]];
        }
    }
    
    public virtual void OnDisable()
    {
        // complete: true jumps each tween to its end value before stopping it, so no element is
        // left half-scaled.
        m_ScaleDownTween.Kill(complete: true);
        m_ScaleUpTween.Kill(complete: true);
    }

    protected virtual void AddSelectionListeners(Selectable selectable)
    {
        // Reuses an existing EventTrigger or adds one, then appends the entries rather than
        // replacing existing ones.
        EventTrigger eventTrigger = selectable.gameObject.GetOrAddComponent<EventTrigger>();

        // Selectable selection
        var entry = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.Select
        };
        entry.callback.AddListener(OnSelect);
        eventTrigger.triggers.Add(entry);

        // Selectable deselection
        var entry2 = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.Deselect
        };
        entry2.callback.AddListener(OnDeselect);
        eventTrigger.triggers.Add(entry2);
    }

    public void OnSelect(BaseEventData eventData)
    {
        string eventName = eventData.selectedObject.name;
        Debug.Log("Element " + eventName + " selected.");
        
        Vector3 scale = eventData.selectedObject.transform.localScale;
        // The target is the current scale times the factor: with 1.05, a scale of (1,1,1) tweens
        // to (1.05,1.05,1.05). A reselect during a tween starts from the partial scale.
        Vector3 newScale = scale * m_SelectedAnimationScale;
        m_ScaleUpTween = eventData.selectedObject.transform.DOScale(newScale, m_ScaleDuration);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        string eventName = eventData.selectedObject.name;
        Debug.Log("Element " + eventName + " deselected.");
        
        Selectable selectable = eventData.selectedObject.GetComponent<Selectable>();
        // Returns to the scale recorded in Awake, looked up through the object's Selectable,
        // rather than to whatever scale it had before being selected.
        m_ScaleDownTween = eventData.selectedObject.transform.DOScale(m_Scales[selectable], m_ScaleDuration);
        
    }
}
