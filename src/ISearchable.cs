/*
 * Requires implementers to expose SearchableMetadata that can be read and replaced.
 */
using UnityEngine;

public interface ISearchable
{
    public SearchableMetadata ElementSearchableMetadata { get; set; }
}
