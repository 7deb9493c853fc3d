/*
 * Defines the contract for a ship part: an active flag, its data, and callbacks for its key,
 * activation, mode and state changes, and for impacts, which receive the transform that caused
 * them. Two enums sort parts into categories and name coordinate axes, and each begins with an Any
 * or none entry.
 */
using UnityEngine;

public interface IShipComponent
{
    public bool IsActive { get; set; }
    public ShipComponent ShipComponentData { get; }

    public void OnComponentKeyPressed();
    public void OnComponentKeyReleased();
    public void WhileActive();
    public void OnCreationModeChanged(bool newValue);
    public void OnQuantumStateChanged(bool quantumState);
    public void OnComponentActivated();
    public void OnComponentDeactivated();
    public void OnImpact(Transform author);
}

public enum ShipComponentType
{
    Any,
    Body,
    Reactor,
    Airbrakes,
    Miscellaneous
}

public enum ShipCoordinateType
{
    none,
    x,
    y,
    z,
    alpha,
    beta
}
