// Stand-in for the Unity Netcode for GameObjects package (Unity.Netcode): NetworkBehaviour, RPC
// markers and parameters (RPCs are plain method calls), NetworkVariable, and value serialization
// over a byte buffer.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
        public bool IsHost => NetworkManager.Singleton != null && NetworkManager.Singleton.IsHost;
        public bool IsOwner => IsSpawned && NetworkManager.Singleton != null
            && OwnerClientId == NetworkManager.Singleton.LocalClientId;
        // Kept through OnNetworkDespawn, as Netcode's are.
        public ulong OwnerClientId { get; private set; }
        public ulong NetworkObjectId { get; private set; }

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }

        // As in Netcode, a spawned object being destroyed is despawned first.
        public virtual void OnDestroy()
        {
            if (IsSpawned)
            {
                Despawn();
            }
        }

        internal void SetSpawned(ulong owner, ulong objectId)
        {
            IsSpawned = true;
            OwnerClientId = owner;
            NetworkObjectId = objectId;
        }

        internal void Despawn()
        {
            IsSpawned = false;
            OnNetworkDespawn();
        }
    }

    /// <summary>
    /// Netcode's ServerRpc attribute has a RequireOwnership setting (true by default); this one has
    /// none, so calls are never checked for ownership.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public struct ServerRpcReceiveParams
    {
        /// <summary>
        /// Nothing fills this here, so it holds what the caller passes, 0 by default; Netcode sets
        /// it to the sending client's id.
        /// </summary>
        public ulong SenderClientId;
    }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
    }

    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;
        private T m_Value;

        public NetworkVariable(T value = default)
        {
            m_Value = value;
        }

        public T Value
        {
            get => m_Value;
            // Any caller may write, and the value stays in this process, whereas Netcode refuses
            // writes without permission (only the server by default) and sends each change to
            // clients, whose OnValueChanged then fires.
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                {
                    return;
                }
                T previous = m_Value;
                m_Value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface IReaderWriter
    {
        void SerializeValue(ref int value);
        void SerializeValue(ref float value);
    }

    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private readonly TReaderWriter m_Implementation;

        public BufferSerializer(TReaderWriter implementation)
        {
            m_Implementation = implementation;
        }

        public void SerializeValue(ref int value) => m_Implementation.SerializeValue(ref value);
        public void SerializeValue(ref float value) => m_Implementation.SerializeValue(ref value);
    }

    // Host side: writes values to a byte buffer (little-endian), read back by BufferSerializerReader.
    public sealed class BufferSerializerWriter : IReaderWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public BufferSerializerWriter()
        {
            m_Writer = new BinaryWriter(m_Stream);
        }

        public void SerializeValue(ref int value) => m_Writer.Write(value);
        public void SerializeValue(ref float value) => m_Writer.Write(value);

        public byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Stream.ToArray();
        }
    }

    public sealed class BufferSerializerReader : IReaderWriter
    {
        private readonly BinaryReader m_Reader;

        public BufferSerializerReader(byte[] buffer)
        {
            m_Reader = new BinaryReader(new MemoryStream(buffer));
        }

        public void SerializeValue(ref int value) => value = m_Reader.ReadInt32();
        public void SerializeValue(ref float value) => value = m_Reader.ReadSingle();
    }
}
