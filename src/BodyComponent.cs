/// <summary>
/// Ship part with all six hooks left empty, so its behaviour is only the base class's per-frame
/// input polling and outline handling.
/// </summary>
public class BodyComponent : ShipComponentBase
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
