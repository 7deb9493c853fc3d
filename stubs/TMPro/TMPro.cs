// Stand-in for the TextMeshPro package (TMPro): text components keeping their text, and the input
// field with its events. Nothing is rendered; preferredWidth is a plain estimate from the text.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        // TextMeshPro's default font size.
        private const float FontSize = 36f;

        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value; }

        // Half the font size for each visible character (rich-text tags do not count).
        public float preferredWidth
        {
            get
            {
                string visible = Regex.Replace(m_text ?? "", "<[^>]*>", "");
                return visible.Length * FontSize * 0.5f;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
        [SerializeField] private UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public UnityEvent<string> onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public UnityEvent<string> onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            if (notify)
            {
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
