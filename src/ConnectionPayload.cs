/// <summary>
/// Holds a client version string and a username string, marked serializable.
/// </summary>
[System.Serializable]
public struct ConnectionPayload
{
    public string ClientVersion;
    public string ClientUsername;
}
