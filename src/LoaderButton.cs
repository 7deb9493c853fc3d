/*
 * Label button for one saved ship; LoadShip asks the local player's NetworkShip to load the name
 * given to SetName.
 */
using TMPro;
using UnityEngine;

public class LoaderButton : MonoBehaviour
{
    private string shipName;
    private TMP_Text tmpText;

    private void Awake()
    {
        tmpText = GetComponentInChildren<TMP_Text>();
    }

    public void SetName(string name)
    {
        tmpText.text = name;
        shipName = name;
    }

    public void LoadShip()
    {
        NetworkShip.Me.AskLoadShip(shipName);
    }
}
