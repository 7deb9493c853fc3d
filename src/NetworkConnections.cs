/*
 * Runs a Unity Netcode session over Unity Relay. After Unity Services start and the player signs
 * in anonymously, CreateRelay makes an allocation and starts a host, and JoinRelay joins one by
 * its code and starts a client. Both send a JSON payload holding the username and app version,
 * which ApprovalCheck checks on the approving side before storing the username by client id. A
 * second map holds ships by owner client id through AddShip and RemoveShip. On the server, both
 * maps drop a client's entry when it disconnects, and Update and OnGUI switch the UI by connection
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

public class NetworkConnections : MonoBehaviour
{
    public string environmentName;

    public TMP_Text codeText;
    public TMP_InputField codeInputField;
    public TMP_InputField usernameInputField;

    NetworkManager m_NetworkManager;

    [SerializeField] List<GameObject> m_UIElementsOnNotConnected;
    [SerializeField] List<GameObject> m_UIElementsOnConnected;

    /// <summary>
    /// Set in Awake, so the last instance to wake wins, and Instance and NetworkShipClients are
    /// null or throw before any Awake has run.
    /// </summary>
    static NetworkConnections instance;

    /// <summary>
    /// Keyed by the ship's OwnerClientId, so each client has at most one ship. NetworkShipClients
    /// copies the values into a new list on every access.
    /// </summary>
    Dictionary<ulong, NetworkShip> clientsShip = new Dictionary<ulong, NetworkShip>();
    /// <summary>
    /// Written only by ApprovalCheck, so only the approving side has names here. Every other side
    /// gets the fallback from GetUsernameOf.
    /// </summary>
    Dictionary<ulong, FixedString64Bytes> clientsUsername = new Dictionary<ulong, FixedString64Bytes>();

    public static NetworkConnections Instance => instance;
    public static List<NetworkShip> NetworkShipClients => instance.clientsShip.Values.ToList();


    private void Awake()
    {
        instance = this;
        m_NetworkManager = GetComponent<NetworkManager>();

        if (m_NetworkManager != null)
        {
            m_NetworkManager.OnClientDisconnectCallback += OnClientDisconnectCallback;
            m_NetworkManager.OnClientConnectedCallback += OnClientConnectedCallback;
            // CreateRelay assigns the same callback again before StartHost.
            m_NetworkManager.ConnectionApprovalCallback = ApprovalCheck;
        }

        // Needs usernameInputField already assigned when Awake runs, or this throws.
        SetLocalUsername();
    }

    private async void Start()
    {
        await UnityServices.InitializeAsync(new InitializationOptions().SetEnvironmentName(environmentName));

        // The handler is subscribed before sign-in starts so that OnConnected sees the SignedIn
        // event this sign-in raises.
        AuthenticationService.Instance.SignedIn += OnConnected;
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    private void OnDestroy()
    {
        AuthenticationService.Instance.SignedIn -= OnConnected;
    }

    void Update()
    {
        // This is the same test OnGUI uses to choose between the join and create buttons and the
        // status labels.
        bool isDisconnected = !m_NetworkManager.IsClient && !m_NetworkManager.IsServer;

        foreach (GameObject element in m_UIElementsOnNotConnected)
        {
            element.SetActive(isDisconnected);
        }

        foreach (GameObject element in m_UIElementsOnConnected)
        {
            element.SetActive(!isDisconnected);
        }

    }

    private void SetLocalUsername()
    {
        // Falls back to "Player" when no name has been saved.
        usernameInputField.text = PlayerPrefs.GetString("username", "Player");
    }

    public void UpdateNewUsername(string newUsername)
    {
        usernameInputField.text = newUsername;
        PlayerPrefs.SetString("username", newUsername);
        PlayerPrefs.Save();
    }

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 300, 300));
        
        if (!m_NetworkManager.IsClient && !m_NetworkManager.IsServer)
        {
            StartButtons();
        }
        else
        {
            StatusLabels();
        }

        GUILayout.EndArea();
    }

    void StartButtons()
    {
        if (GUILayout.Button("Join")) { JoinRelay(); }
        if (GUILayout.Button("Create")) { CreateRelay(); }
    }

    void StatusLabels()
    {
        // IsHost is tested first because a host is also a server.
        var mode = m_NetworkManager.IsHost ?
            "Host" : m_NetworkManager.IsServer ? "Server" : "Client";

        GUILayout.Label("Transport: " +
            m_NetworkManager.NetworkConfig.NetworkTransport.GetType().Name);
        GUILayout.Label("Mode: " + mode);
        GUILayout.Label("Client: " + m_NetworkManager.LocalClientId);
    }

    public void OnConnected()
    {
        Debug.Log("Connected as " + AuthenticationService.Instance.PlayerId);
    }

    public async void CreateRelay()
    {
        try
        {
            // Create allocation
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(2);

            // Get the JoinCode from the allocation
            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            // "dtls" picks the encrypted relay connection, and JoinRelay uses the same type.
            var newRelayServerData = new Unity.Networking.Transport.Relay.RelayServerData(
                allocation,
                "dtls");
            Debug.Log("Code : " + joinCode);


            // Set transport with relay server data
            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(newRelayServerData);

            // An empty field becomes "Unknown player". The host's name gets " (Server)" added, and
            // that suffix counts toward ApprovalCheck's limits, so "Al" becomes "Al (Server)" with
            // 11 characters and passes the length check.
            string chosenUsername = usernameInputField.text == string.Empty ? "Unknown player" : usernameInputField.text;

            var connectionPayload = new ConnectionPayload { 
                ClientUsername = chosenUsername + " (Server)",
                ClientVersion = Application.version 
            };

            // Serialized to JSON and then to UTF-8 bytes, the reverse of the decoding in
            // ApprovalCheck.
            var connectionPayloadBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(connectionPayload));

            NetworkManager.Singleton.ConnectionApprovalCallback = ApprovalCheck;
            NetworkManager.Singleton.NetworkConfig.ConnectionData = connectionPayloadBytes;

            NetworkManager.Singleton.StartHost();

            // Display code to users so they can join
            codeText.text = joinCode;

        }
        catch (RelayServiceException e)
        {
            Debug.Log(e);
            return;
        }
    }

    public async void JoinRelay()
    {
        // The code is read before the await so a later edit to the field does not affect this
        // join.
        string code = codeInputField.text;
        try
        {
            // Join allocation
            JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(code);
            Debug.Log("Code : " + code);
            var relayServerData = new Unity.Networking.Transport.Relay.RelayServerData(
                allocation,
                "dtls");

            // Set transport with relay server data
            NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().SetRelayServerData(relayServerData);


            // Unlike the host, a client sends its name with no suffix.
            string chosenUsername = usernameInputField.text == string.Empty 
                ? "Unknown player" 
                : usernameInputField.text;

            // Submit username and application version
            var connectionPayload = new ConnectionPayload { 
                ClientUsername = chosenUsername,
                ClientVersion = Application.version
            };

            // Transform payload to bytes[] of UTF-8 data
            var connectionPayloadBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(connectionPayload));

            // Give to the server
            NetworkManager.Singleton.NetworkConfig.ConnectionData = connectionPayloadBytes;

            NetworkManager.Singleton.StartClient();

        }
        catch (RelayServiceException e)
        {
            Debug.Log(e); 
        }

        // This runs after the try whether the join worked or not, so the label shows the entered
        // code either way.
        codeText.text = code;

    }

    /// <summary>
    /// Each failing check overwrites response.Reason, so the last failure wins. A wrong version
    /// with the name "Al" is sent as "username_too_short". The length check counts characters and
    /// rejects two or fewer. The size check counts UTF-8 bytes, so 40 two-byte characters (80
    /// bytes) can fail even though 40 characters passes the length check.
    /// </summary>
    void ApprovalCheck(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response)
    {
        // Get connection data
        var connectionPayload = JsonUtility.FromJson<ConnectionPayload>(
            Encoding.UTF8.GetString(request.Payload)
        );

        // Is approved ?
        bool isApproved = true;

        // Version don't match ?
        if(connectionPayload.ClientVersion != Application.version)
        {
            isApproved = false;
            response.Reason = "version_not_match_with_host";
        }

        // Username too short ?
        if (connectionPayload.ClientUsername.Length <= 2)
        {
            isApproved = false;
            response.Reason = "username_too_short";
        }

        // Username too long ?
        if (Encoding.UTF8.GetByteCount(connectionPayload.ClientUsername) > FixedString64Bytes.UTF8MaxLengthInBytes)
        {
            isApproved = false;
            response.Reason = "username_too_long";
        }

        // Is Approved
        if (isApproved)
        {
            // The string converts to FixedString64Bytes here, and the byte check above keeps it
            // within that type's capacity.
            clientsUsername[request.ClientNetworkId] = connectionPayload.ClientUsername;

            response.CreatePlayerObject = true;
            // Approved players spawn 20 units above the world origin.
            response.Position = 20 * Vector3.up;
        }

        response.Approved = isApproved;

    }

    void OnClientDisconnectCallback(ulong clientId)
    {
        if (!m_NetworkManager.IsServer)
        {
            // On a client that was refused, DisconnectReason holds the Reason string the approving
            // side set.
            Debug.Log("Approval Declined Reason: " + m_NetworkManager.DisconnectReason);
        }


        // Only the server holds entries to clean up, and it drops both the username and the ship
        // of the leaving client.
        if (m_NetworkManager.IsServer)
        {
            if (clientsUsername.ContainsKey(clientId))
            {
                clientsUsername.Remove(clientId);
            }

            if (clientsShip.ContainsKey(clientId))
            {
                clientsShip.Remove(clientId);
            }
        }
    }

    void OnClientConnectedCallback(ulong clientId)
    {
    }


    public void AddShip(NetworkShip ship)
    {
        // The indexer replaces any ship already stored for the same owner instead of throwing.
        clientsShip[ship.OwnerClientId] = ship;
    }

    public void RemoveShip(NetworkShip ship)
    {
        // Removes by the ship's owner id, so it would also drop a different ship stored under that
        // id.
        var id = ship.OwnerClientId;

        if (clientsShip.ContainsKey(id))
        {
            clientsShip.Remove(id);
        }
    }

    /// <summary>
    /// Returns null when no ship is registered for the id.
    /// </summary>
    public NetworkShip GetShip(ulong id)
    {
        if (clientsShip.ContainsKey(id))
        {
            return clientsShip[id];
        }
        return null;
    }

    public FixedString64Bytes GetUsernameOf(ulong id)
    {
        if (clientsUsername.ContainsKey(id))
        {
            return clientsUsername[id];
        }
        // This is the same text used for an empty username, so a stored name and a missing one can
        // look alike.
        return "Unknown player";
    }

    /// <summary>
    /// Forwards to NetworkShip.Me with no null check.
    /// </summary>
    public void AskTeleportSpawn()
    {
        NetworkShip.Me.AskTeleportSpawn();
    }
}
