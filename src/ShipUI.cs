/*
 * Writes a username and a ship name into two assigned TextMeshPro labels.
 */
using Michsky.MUIP;
using TMPro;
using Unity.Services.Authentication;
using UnityEngine;

public class ShipUI : MonoBehaviour
{
    public TMP_Text usernameText;
    public TMP_Text shipNameText;

    public void SetUsername(string username)
    {
        usernameText.text = username;
    }

    public void SetShipName(string name)
    {
        shipNameText.text = name;
    }
}
