// Stand-in for the Unity Netcode for GameObjects package (Unity.Netcode): an in-process network with
// no transport. Starting runs the connection approval of this process (for a client, as the remote
// host running this same game would), spawns the player prefab and calls the callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkConfig
    {
        public NetworkTransport NetworkTransport;
        public GameObject PlayerPrefab;
        public byte[] ConnectionData = new byte[0];
    }

    public abstract class NetworkTransport : MonoBehaviour
    {
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        public struct ConnectionApprovalRequest
        {
            public byte[] Payload;
            public ulong ClientNetworkId;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public Vector3? Position;
            public string Reason;
        }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        private readonly List<NetworkBehaviour> m_Spawned = new List<NetworkBehaviour>();
        private readonly List<GameObject> m_PlayerObjects = new List<GameObject>();
        private ulong m_NextObjectId = 1;

        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public ulong LocalClientId { get; private set; }
        public string DisconnectReason { get; private set; } = "";

        private void Awake()
        {
            Singleton = this;
        }

        private void OnDestroy()
        {
            Shutdown();
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

        public bool StartHost()
        {
            return Begin(true, true, ServerClientId);
        }

        public bool StartServer()
        {
            return Begin(true, false, ServerClientId);
        }

        public bool StartClient()
        {
            // A client always gets id 1 here, while Netcode's server gives each client its id as
            // it connects.
            return Begin(false, true, 1);
        }

        public void Shutdown()
        {
            foreach (NetworkBehaviour behaviour in m_Spawned.ToArray())
            {
                if (behaviour != null && behaviour.IsSpawned)
                {
                    behaviour.Despawn();
                }
            }
            m_Spawned.Clear();
            foreach (GameObject player in m_PlayerObjects)
            {
                if (player != null)
                {
                    Destroy(player);
                }
            }
            m_PlayerObjects.Clear();
            IsServer = false;
            IsClient = false;
            LocalClientId = 0;
        }

        private bool Begin(bool server, bool client, ulong localId)
        {
            if (IsServer || IsClient)
            {
                Debug.LogWarning("[Netcode] Cannot start: the NetworkManager is already running.");
                return false;
            }
            IsServer = server;
            IsClient = client;
            LocalClientId = localId;
            DisconnectReason = "";
            m_NextObjectId = 1;
            if (server)
            {
                SpawnSceneObjects();
            }
            if (!client)
            {
                return true;
            }

            var request = new ConnectionApprovalRequest { Payload = NetworkConfig.ConnectionData, ClientNetworkId = localId };
            // Without an approval callback every connection is approved with a player object.
            bool open = ConnectionApprovalCallback == null;
            var response = new ConnectionApprovalResponse { Approved = open, CreatePlayerObject = open };
            ConnectionApprovalCallback?.Invoke(request, response);
            if (!response.Approved)
            {
                Shutdown();
                DisconnectReason = response.Reason ?? "";
                OnClientDisconnectCallback?.Invoke(localId);
                return true;
            }
            if (!server)
            {
                SpawnSceneObjects();
            }
            if (response.CreatePlayerObject && NetworkConfig.PlayerPrefab != null)
            {
                // The response here has no Rotation, unlike Netcode's ConnectionApprovalResponse,
                // so the player object always spawns with the identity rotation.
                GameObject player = Instantiate(NetworkConfig.PlayerPrefab, response.Position ?? Vector3.zero,
                    Quaternion.identity);
                m_PlayerObjects.Add(player);
                Spawn(player.GetComponentsInChildren<NetworkBehaviour>(true), localId);
            }
            OnClientConnectedCallback?.Invoke(localId);
            return true;
        }

        // Scene NetworkBehaviours belong to the server; those of one object share an id.
        private void SpawnSceneObjects()
        {
            foreach (GameObject sceneObject in new List<GameObject>(EngineHost.GameObjects))
            {
                if (sceneObject != null && sceneObject.activeInHierarchy)
                {
                    // Netcode spawns a scene's NetworkObjects, and each one covers the
                    // NetworkBehaviours of its children. Here each active object with
                    // NetworkBehaviours of its own becomes one spawned object, and its children
                    // become separate ones.
                    NetworkBehaviour[] behaviours = sceneObject.GetComponents<NetworkBehaviour>();
                    if (behaviours.Length > 0)
                    {
                        Spawn(behaviours, ServerClientId);
                    }
                }
            }
        }

        private void Spawn(NetworkBehaviour[] behaviours, ulong owner)
        {
            ulong objectId = m_NextObjectId++;
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                behaviour.SetSpawned(owner, objectId);
                m_Spawned.Add(behaviour);
            }
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                try
                {
                    behaviour.OnNetworkSpawn();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
