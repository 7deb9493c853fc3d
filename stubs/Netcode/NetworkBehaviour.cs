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
        private bool m_IsSpawned;
        private ulong m_OwnerClientId;
        private ulong m_NetworkObjectId;

        public bool IsSpawned => m_IsSpawned;
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
        public bool IsHost => NetworkManager.Singleton != null && NetworkManager.Singleton.IsHost;
        public bool IsOwner => Spawned() is NetworkBehaviour spawned && NetworkManager.Singleton != null
            && spawned.m_OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public ulong OwnerClientId => Spawned()?.m_OwnerClientId ?? 0;
        public ulong NetworkObjectId => Spawned()?.m_NetworkObjectId ?? 0;

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }

        // As in Netcode, a spawned object being destroyed is despawned first.
        public virtual void OnDestroy()
        {
            if (m_IsSpawned)
            {
                Despawn();
            }
        }

        internal void SetSpawned(ulong owner, ulong objectId)
        {
            m_IsSpawned = true;
            m_OwnerClientId = owner;
            m_NetworkObjectId = objectId;
        }

        internal void Despawn()
        {
            m_IsSpawned = false;
            OnNetworkDespawn();
        }

        // The first spawned behaviour on this object or up its parents: the network object it belongs
        // to, as Netcode finds a behaviour's NetworkObject in its parents.
        private NetworkBehaviour Spawned()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (NetworkBehaviour behaviour in t.GetComponents<NetworkBehaviour>())
                {
                    if (behaviour.m_IsSpawned)
                    {
                        return behaviour;
                    }
                }
            }
            return null;
        }
    }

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
        bool IsReader { get; }
        bool IsWriter { get; }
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

        public bool IsReader => m_Implementation.IsReader;
        public bool IsWriter => m_Implementation.IsWriter;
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

        public bool IsReader => false;
        public bool IsWriter => true;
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

        public bool IsReader => true;
        public bool IsWriter => false;
        public void SerializeValue(ref int value) => value = m_Reader.ReadInt32();
        public void SerializeValue(ref float value) => value = m_Reader.ReadSingle();
    }
}
