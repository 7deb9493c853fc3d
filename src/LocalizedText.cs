using TMPro;
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    // The key in localization table
    [SerializeField]
    private string keyText;

    // Text content
    private TMP_Text tmpText;

    // We get text component and define text
    private void Awake()
    {
        if (TryGetComponent(out tmpText))
        {
            string result = Strings.LocalizedString.GetData(keyText);
            Debug.Log("Localized string for " + keyText + " : " + result);
            tmpText.text = result;
        }
    }
}
