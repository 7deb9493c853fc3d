/// <summary>
/// Ship part whose activation, key, creation-mode and quantum hooks are all empty, so it only gets
/// the base class's per-frame input polling and outline updates.
/// </summary>
public class AirbrakesComponent : ShipComponentBase
{
    public override void OnComponentActivated()
    {
    }

    public override void OnComponentDeactivated()
    {
    }

    public override void OnComponentKeyPressed()
    {
    }

    public override void OnComponentKeyReleased()
    {
    }

    public override void OnCreationModeChanged(bool newValue)
    {
    }

    public override void OnQuantumStateChanged(bool quantumState)
    {
    }
}
