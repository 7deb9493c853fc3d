/*
 * Spins a set of ring transforms every frame while the part is active, and speeds them up while
 * the owning ship's quantum mode is on. One shared speed value eases toward its target each frame,
 * and each ring turns by that speed along a serialized axis vector. Even and odd rings turn in
 * opposite directions. The key, activation and mode hooks are empty, so the spin depends only on
 * IsActive and the ship's quantum flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class JellyFishComponent : ShipComponentBase
{
    [SerializeField]
    private List<Transform>             rings;
    [SerializeField]
    private Vector3                     rotationVector;

    [SerializeField] 
    private float                       Speed;
    [SerializeField]
    private float                       SpeedMultiplicator;
    [SerializeField]
    private float                       SpeedTransition;

    /// <summary>
    /// Shared by all rings and kept between frames; it starts at 0, so the rings spin up from rest.
    /// </summary>
    private float                       currentSpeed;

    public override void WhileActive()
    {
        base.WhileActive();
        
        // Target is Speed, or Speed times SpeedMultiplicator in quantum mode, e.g. 90 and 2 give
        // 180; Mathf.Lerp clamps SpeedTransition*deltaTime to 0..1, and the speed eases once per frame.
        currentSpeed = Mathf.Lerp(currentSpeed, NetworkShipOwner.IsQuantumActivated ? Speed * SpeedMultiplicator : Speed, SpeedTransition * Time.deltaTime);

        for (int i = 0; i < rings.Count; i++)
        {
            var ring = rings[i];
            // Even indices use the vector as set and odd ones use its negation, e.g. ring 0 turns
            // +rotationVector and ring 1 turns -rotationVector.
            var rotationVector = (i % 2 == 0 ? 1 : -1) * this.rotationVector;
            
            // Speed times deltaTime makes the turn per second rather than per frame, scaled along
            // each axis of the vector.
            ring.transform.localEulerAngles += currentSpeed * Time.deltaTime * rotationVector;
        }
    }

    public override void OnComponentActivated() {}

    public override void OnComponentDeactivated() {}

    public override void OnCreationModeChanged(bool newValue) {}

    public override void OnQuantumStateChanged(bool quantumState) {}

    public override void OnComponentKeyPressed() {}

    public override void OnComponentKeyReleased() {}
}
