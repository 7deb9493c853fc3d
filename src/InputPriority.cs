/// <summary>
/// Ranks input consumers from Highest (0) to Lowest (4), and adds two inventory limit modes.
/// </summary>
public enum InputPriority
{
    Highest = 0,
    High = 1,
    Normal = 2,
    Low = 3,
    Lowest = 4
}
public enum InventoryLimitType
{
    Limited,
    Unlimited
}

public interface IInputConsumer
{
    InputPriority Priority { get; }
    bool HandleInput();
}
