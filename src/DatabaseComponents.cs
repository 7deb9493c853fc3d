/*
 * Editor-creatable asset that groups an ID, a name and a list of Guild assets into one database.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Quantum Thrusterball/Base de données", order = 1)]
public class DatabaseComponents : ScriptableObject
{
    public int databaseID; // Database ID
    public string databaseName; // Database name
    public List<Guild> databaseGuilds; // Guilds list
}
