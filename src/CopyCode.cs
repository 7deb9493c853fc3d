/*
 * Copies the assigned label's text to the system clipboard when the button handler runs.
 */
using TMPro;
using UnityEngine;

public class CopyCode : MonoBehaviour
{
    [SerializeField] private TMP_Text m_Code;

    public void OnCopyCodePressed()
    {
        GUIUtility.systemCopyBuffer = m_Code.text;
    }
}
