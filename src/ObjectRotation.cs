/*
 * On the owning instance only, spins each listed transform's local Euler angles every frame by
 * rotation, in degrees per second.
 */
using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;

public class ObjectRotation : NetworkBehaviour
{
    public Vector3 rotation;
    public List<Transform> objectToAffect;

    void Update()
    {
        if(IsOwner)
            foreach (Transform part in objectToAffect)
                part.localEulerAngles += Time.deltaTime * rotation;
    }
}
