/*
 * Links a collider to an author Transform and tests the author's layer against the "Solid Impact"
 * mask: GetMask gives a bit set, and shifting 1 by the layer index selects that layer's bit.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ColliderAuthor : MonoBehaviour
{
    [SerializeField]
    private Transform               m_Author;

    public Transform                Author => m_Author;

    public bool                     IsSolidImpact
    {
        get
        {
            int mask = LayerMask.GetMask("Solid Impact");
            return ((mask & (1 << m_Author.gameObject.layer)) != 0);
        }
    }
}
