/*
 * Adds a MeshCollider, convex or not as asked, to every child object that has a MeshRenderer but
 * no collider yet.
 */
using UnityEngine;

public class AddColliders : MonoBehaviour
{
    public void SearchAndAddColliders(bool convex)
    {
        foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            if (!meshRenderer.GetComponent<Collider>())
            {
                meshRenderer.gameObject.AddComponent<MeshCollider>().convex = convex;
            }
        }
    }
}
