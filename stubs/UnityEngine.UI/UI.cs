// Stand-in for Unity's uGUI package (UnityEngine.UI): the components the scripts use, keeping their
// state; no layout engine and no rendering.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        // The host delivers clicks to enabled components of active objects only.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            m_OnClick.Invoke();
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    // Value is clamped to [minValue, maxValue] (rounded with wholeNumbers); a change fires
    // onValueChanged, also when changing the bounds or wholeNumbers moves it, as in Unity.
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue { get => m_MinValue; set => SetBounds(value, m_MaxValue, m_WholeNumbers); }
        public float maxValue { get => m_MaxValue; set => SetBounds(m_MinValue, value, m_WholeNumbers); }
        public bool wholeNumbers { get => m_WholeNumbers; set => SetBounds(m_MinValue, m_MaxValue, value); }
        public float value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void SetBounds(float min, float max, bool whole)
        {
            m_MinValue = min;
            m_MaxValue = max;
            m_WholeNumbers = whole;
            Set(m_Value, true);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                clamped = Mathf.Round(clamped);
            }
            if (clamped == m_Value)
            {
                return;
            }
            m_Value = clamped;
            if (notify)
            {
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        [SerializeField] private float m_PreferredWidth = -1f;

        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    public static class LayoutRebuilder
    {
        // No layout engine: nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
