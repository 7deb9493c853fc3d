/*
 * Filters searchable lists by name and by boolean metadata. Names and keys are trimmed and
 * lowercased, which makes every comparison case-insensitive. SearchFilters keeps a set of matching
 * elements and recomputes it whenever the search text or the mask list changes. SearchSystem wraps
 * one SearchFilters, needs InitializeFilters before any filter call, and raises OnFiltersUpdated
 * after changes. ShopSearchSystem feeds ship components in through Init and its input field into
 * the search name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public struct SearchableMetadata
{
    public string ElementName { get; private set; }
    public Dictionary<string, bool> ElementMetadata { get; private set; }

    public SearchableMetadata(string elementName, Dictionary<string, bool> elementMetadata)
    {
        ElementName = elementName.Trim().ToLower();
        // Null metadata becomes an empty dictionary. Keys that collide after normalizing, such as
        // "Fast" and "fast ", make ToDictionary throw.
        ElementMetadata = elementMetadata?.ToDictionary(pair => pair.Key.Trim().ToLower(), pair => pair.Value) ?? new Dictionary<string, bool>();
    }

    public readonly bool NamePartiallyMatches(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return false;
        
        name = name.Trim().ToLower();
        // Substring match: a query of "rea" matches "reactor". A blank query never matches.
        return ElementName.Contains(name);
    }

    public readonly bool FilterMatches(FilterMask filterMask)
    {
        if (string.IsNullOrWhiteSpace(filterMask.KeyMask))
            return true;

        // An element passes when it lacks the key or its value equals the mask. For example,
        // ("armed", true) rejects only elements stored with armed = false.
        return !ElementMetadata.TryGetValue(filterMask.KeyMask, out var value) || value == filterMask.ValueMask;
    }
}

public class SearchFilters<T> where T : ISearchable
{
    private readonly List<T> m_Elements;

    private readonly HashSet<T> m_FilteredElements; // List of filtered elements (we remove less calculs, temporary cost)
    
    private string m_SearchName = string.Empty;
    private readonly List<FilterMask> m_FilterMasks;

    public bool NoFilters => string.IsNullOrEmpty(m_SearchName) && m_FilterMasks.Count == 0;

    public SearchFilters(List<T> elements)
    {
        m_Elements = elements ?? new List<T>();
        // Starts with every element, which matches the state with no filters.
        m_FilteredElements = new HashSet<T>(m_Elements);
        m_FilterMasks = new List<FilterMask>();
    }

    public void SetSearchName(string searchName)
    {
        m_SearchName = searchName?.Trim().ToLower() ?? string.Empty;
        ApplyFilters();
    }

    public void AddFilter(FilterMask filterMask)
    {
        m_FilterMasks.Add(filterMask);
        ApplyFilters();
    }

    public bool RemoveFilter(FilterMask filterMask)
    {
        // Struct equality compares fields, so a separately built mask with the same key and value
        // is found. Only one entry is removed if duplicates were added.
        bool removed = m_FilterMasks.Contains(filterMask);
        if (removed)
        {
            m_FilterMasks.Remove(filterMask);
            ApplyFilters();
        }
        return removed;
    }

    private void ApplyFilters()
    {
        // An empty search name matches everything. All() is true for an empty mask list, so with
        // no masks only the name decides.
        bool Filter(T element) => (string.IsNullOrEmpty(m_SearchName) || element.ElementSearchableMetadata.NamePartiallyMatches(m_SearchName)) 
            && m_FilterMasks.All(e => element.ElementSearchableMetadata.FilterMatches(e));
        
        foreach (T elmt in m_Elements)
        {
            bool isMatch = Filter(elmt);
            
            if (m_FilteredElements.Contains(elmt))
            {
                if (!isMatch) m_FilteredElements.Remove(elmt);
            }
            else
            {
                if (isMatch) m_FilteredElements.Add(elmt);
            }
        }
    }

    /// <summary>
    /// When nothing is filtered, the set is skipped and every element counts as matching.
    /// </summary>
    public bool IsElementFiltered(T element) => NoFilters || m_FilteredElements.Contains(element);

    /// <summary>
    /// Returns a copy whose order follows the HashSet, not the original list.
    /// </summary>
    public List<T> GetFilteredElements() => new List<T>(m_FilteredElements);
}

public struct FilterMask
{
    public string KeyMask { get; private set; }
    public bool ValueMask { get; private set; }

    public FilterMask(string key, bool value)
    {
        KeyMask = key?.Trim().ToLower() ?? string.Empty;
        ValueMask = value;
    }
}

public struct SortMask
{
    public string KeyMask { get; private set; }
    public bool Ascending { get; private set; }

    public SortMask(string key, bool ascending)
    {
        KeyMask = key?.Trim().ToLower() ?? string.Empty;
        Ascending = ascending;
    }
}

public abstract class SearchSystem : MonoBehaviour
{
    public abstract void InitializeFilters();
}

public abstract class SearchSystem<T> : SearchSystem where T : ISearchable
{
    public event Action OnFiltersUpdated;
    protected SearchFilters<T> Filters { get; private set; }

    public override void InitializeFilters()
    {
        Filters = CreateFilters();
    }
    
    protected abstract SearchFilters<T> CreateFilters();

    public SearchFilters<T> GetFilters()
    {
        return Filters;
    }
    
    public void AddFilter(FilterMask filterMask)
    {
        // Filters is null until InitializeFilters runs, so this call throws before then.
        Filters.AddFilter(filterMask);
        OnFiltersUpdated?.Invoke();
    }

    public void RemoveFilter(FilterMask filterMask)
    {
        bool removed = Filters.RemoveFilter(filterMask);

        // Listeners are notified only when a mask was actually removed.
        if (removed)
            OnFiltersUpdated?.Invoke();
    }

    public void SetSearchName(string searchName)
    {
        Filters.SetSearchName(searchName);
        OnFiltersUpdated?.Invoke();
    }
}

public class ShopSearchSystem : SearchSystem<ShipComponentBase> {
    
    [SerializeField] private TMP_InputField m_SearchNameInputField;
    private List<ShipComponentBase> m_Elements;

    private static ShopSearchSystem instance;
    
    public static ShopSearchSystem Instance => instance;

    protected override SearchFilters<ShipComponentBase> CreateFilters()
    {
        // The list is passed as is, so Init must set m_Elements before the filters are created.
        return new SearchFilters<ShipComponentBase>(m_Elements);
    }

    private void Awake()
    {
        instance = this;
    }

    public void Init(List<ShipComponentBase> elements)
    {
        m_Elements = elements;
        InitializeFilters();
    }

    private void Start()
    {
        // Each edit of the field refilters and raises OnFiltersUpdated, so Init must have run
        // before the user types.
        m_SearchNameInputField.onValueChanged.AddListener(OnSearchNameChanged);
    }

    private void OnSearchNameChanged(string searchName) => SetSearchName(searchName);
}
