/*
 * Static helpers that set the save folder and file extension and convert a ship's component
 * records to and from JSON with Newtonsoft.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class ShipSerializer : MonoBehaviour
{
    /// <summary>
    /// Ends with a slash so a ship name and the extension can be appended directly.
    /// </summary>
    public static readonly string SavePath = Application.persistentDataPath + "/Saves/";
    public static readonly string Extension = ".json";

    public static string SerializeShip(List<ShipComponentObjectSerializable> dataList)
    {
        return JsonConvert.SerializeObject(dataList);
    }

    public static List<ShipComponentObjectSerializable> DeserializeShip(string jsonData)
    {
        return JsonConvert.DeserializeObject<List<ShipComponentObjectSerializable>>(jsonData);
    }
}
