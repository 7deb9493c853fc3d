using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Quantum Thrusterball/Guild", order = 1)]
public class Guild : ScriptableObject
{
    public int guildID; // Guild ID
    public string guildName; // Guild name
    public List<GameObject> guildComponents; // Components list
}
