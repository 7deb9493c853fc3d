/*
 * Keeps a count for each component ID in a dictionary and reports how many of a component are
 * available, based on a limit mode stored in a networked variable on NetworkShip. SetNetworkShip
 * must run before SetInventoryLimitType or GetRealAmountOfComponent.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

public class ShipInventory : MonoBehaviour
{
    public Dictionary<int, int> m_Inventory = new Dictionary<int, int>();

    private NetworkShip m_NetworkShip;

    // Start is called before the first frame update
    private void Start()
    {
        // Dictionary.Add throws if ID 6 is already present.
        m_Inventory.Add(6, 15);
    }

    public void GenerateRandomInventory(int min, int max)
    {
        m_Inventory.Clear();

        foreach (var component in ShipLoader.Instance.AllComponents())
        {
            // The integer overload of Random.Range excludes max, so min 1 and max 5 give counts
            // from 1 to 4.
            m_Inventory[component.ComponentID] = Random.Range(min, max);
        }
    }

    public void SetInventoryLimitType(InventoryLimitType type)
    {
        m_NetworkShip.m_InventoryLimitType.Value = (int)type;
    }

    public void SetNetworkShip(NetworkShip networkShip) { m_NetworkShip = networkShip; }
    /// <summary>
    /// In Limited mode, an ID that is not in the dictionary counts as 0. Unlimited and any
    /// unrecognized enum value return -1.
    /// </summary>
    public int GetRealAmountOfComponent(int id)
    {
        InventoryLimitType limitType = (InventoryLimitType)m_NetworkShip.m_InventoryLimitType.Value;

        switch (limitType)
        {
            case InventoryLimitType.Limited:
                return m_Inventory.ContainsKey(id) ? m_Inventory[id] : 0;

            case InventoryLimitType.Unlimited:
            default:
                return -1;
        }
    }
}
