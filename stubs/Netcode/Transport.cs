// Stand-in for the Unity Transport package (Unity.Netcode.Transports.UTP and
// Unity.Networking.Transport.Relay): the transport component keeps the relay data it is given.
using System;
using Unity.Services.Relay.Models;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        public Unity.Networking.Transport.Relay.RelayServerData RelayServerData { get; private set; }

        public void SetRelayServerData(Unity.Networking.Transport.Relay.RelayServerData serverData)
        {
            RelayServerData = serverData;
        }
    }
}

namespace Unity.Networking.Transport.Relay
{
    /// <summary>
    /// Keeps only the allocation id and connection type, unlike Unity's, which also holds endpoint,
    /// key and connection data.
    /// </summary>
    public struct RelayServerData
    {
        public RelayServerData(Allocation allocation, string connectionType)
        {
            AllocationId = allocation.AllocationId;
            ConnectionType = connectionType;
        }

        public RelayServerData(JoinAllocation allocation, string connectionType)
        {
            AllocationId = allocation.AllocationId;
            ConnectionType = connectionType;
        }

        public Guid AllocationId { get; }
        public string ConnectionType { get; }
    }
}
