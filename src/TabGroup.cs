/*
 * Drives a set of tabs and pages. Buttons report hovers and clicks, and the group gives each
 * button an idle, hover or active sprite. A click shows the page whose index matches the button's
 * position among its siblings.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabGroup : MonoBehaviour
{
    [SerializeField]
    private List<TabElementButton> tabButtons = new List<TabElementButton>();
    [SerializeField]
    private List<GameObject> pages = new List<GameObject>();

    [SerializeField]
    private Sprite tabIdleSprite;
    [SerializeField]
    private Sprite tabHoverSprite;
    [SerializeField]
    private Sprite tabActiveSprite;

    private TabElementButton selectedTabButton;

    public void Subscribe(TabElementButton button)
    {
        tabButtons ??= new List<TabElementButton>();

        tabButtons.Add(button);
    }

    public void OnTabEnter(TabElementButton button)
    {
        ResetTabs();
        // The selected tab keeps its active sprite instead of switching to hover.
        if (selectedTabButton != button)
        {
            button.SetBackground(tabHoverSprite);
        }
    }

    public void OnTabExit(TabElementButton button)
    {
        ResetTabs();
    }

    public void OnTabSelected(TabElementButton button)
    {
        selectedTabButton = button;
        ResetTabs();
        button.SetBackground(tabActiveSprite);
        // The sibling index maps onto the pages list: the third child of the tab parent opens
        // pages[2], and an index past the end hides every page.
        int index = button.transform.GetSiblingIndex();
        OpenPage(index);
    }

    private void OpenPage(int index)
    {
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetActive(i == index);
        }
    }

    public void ResetTabs()
    {
        foreach (TabElementButton button in tabButtons)
        {
            // Skipping the selection keeps its active sprite while the other tabs go back to idle.
            if (selectedTabButton == button) continue;
            button.SetBackground(tabIdleSprite);
        }
    }
}
