/*
 * Holds one guild's section of the shop: its name label, a container to show or hide, and the
 * items it lists. UpdateVisuals applies the current search filters to those items.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ShopGuildContainer : MonoBehaviour
{
    [HideInInspector]
    public List<ItemShop> ItemShopCollection;

    [SerializeField] private TMP_Text m_GuildName;

    private GameObject m_Container;

    private void Awake()
    {
        ItemShopCollection = new List<ItemShop>();
    }

    public void SetContainerActive(bool isActive)
    {
        m_Container.SetActive(isActive);
    }

    public void SetGuildName(string name)
    {
        m_GuildName.text = name;
    }

    public void SetContainer(GameObject container)
    {
        // Must be called before SetContainerActive, which uses this object.
        m_Container = container;
    }

    public bool UpdateVisuals()
    {
        var currentSearch = ShopSearchSystem.Instance.GetFilters();
        bool previewActive = false;

        foreach (var item in ItemShopCollection)
        {
            // An item shows only while its amount is non-zero and the current filters accept its
            // component.
            bool objectVisibility = item.CurrentAmount != 0 &&
                                    currentSearch.IsElementFiltered(item.ComponentReference);
            item.gameObject.SetActive(objectVisibility);
            if (objectVisibility)
            {
                previewActive = true;
            }
        }

        // True when at least one item is visible, so a guild with nothing to show can be told
        // apart.
        return previewActive;
    }
}
