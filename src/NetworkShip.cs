using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine;


public class NetworkShip : NetworkBehaviour
{
    // VARIABLES DU VAISSEAU
    public NetworkVariable<Vector3> m_ShipVelocity = new();
    public NetworkVariable<Vector3> m_ShipAngularVelocity = new();
    public NetworkVariable<bool> m_InCreationMode = new();
    public NetworkVariable<int> m_InventoryLimitType = new();
    public NetworkVariable<FixedString64Bytes> m_ShipOwnerUsername = new("Unknown player");
    public NetworkVariable<FixedString128Bytes> m_ShipName = new();

    // Events
    public event Action<bool> OnCreationModeChangedAction;
    public event Action<bool> OnQuantumStateChangedAction;
    public event Action<InventoryLimitType> OnInventoryLimitTypeChangedAction;

    [Header("Debug")]
    [SerializeField] private InventoryLimitType m_InventoryLimitTypeDEBUG;

    private List<ShipComponentBase> m_ShipComponentList = new();
    private ShipMovement m_ShipMovement;
    private ShipArchitecture m_ShipArchitecture;
    private ShipUI m_ShipUI;
    private ShipInventory m_ShipInventory;

    private bool m_Initialized = false;
    private bool m_QuantumActivated = false;
    private List<bool> m_InputComponents = new(); // liste des input pour chaques composants dans l'ordre
    // la derniere liste de composant synchronisée. A noter : il faut cette variable pour envoyer les informations du vaisseau aux nouveaux joueurs.
    private List<ShipComponentObjectSerializable> m_ShipDatas = new();

    private static NetworkShip clientShip;
    public List<ShipComponentBase> ShipComponentList { get => m_ShipComponentList; }
    public List<bool> InputComponents { get => m_InputComponents; }
    public List<ShipComponentObjectSerializable> ShipDatas { get => m_ShipDatas; }
    public ShipMovement ClientShipMovement { get => m_ShipMovement; }
    public ShipArchitecture ClientShipArchitecture { get => m_ShipArchitecture; }
    public ShipInventory ClientShipInventory { get => m_ShipInventory; }
    public bool IsQuantumActivated { get => m_QuantumActivated; }
    public bool InCreationMode { get => m_InCreationMode.Value; }
    public static NetworkShip Me => clientShip;

    public Vector3 GetVelocity()
    {
        return m_ShipVelocity.Value;
    }
    public Vector3 GetAngularVelocity()
    {
        return m_ShipAngularVelocity.Value;
    }

    public override void OnNetworkSpawn()
    {
        Debug.Log($"[LOG] Vaisseau {NetworkObjectId} initisialisé.");

        // Default NetworkConnections
        NetworkConnections.Instance.AddShip(this);

        // Default NetworkShip
        m_ShipMovement = GetComponent<ShipMovement>();
        m_ShipArchitecture = GetComponent<ShipArchitecture>();
        m_ShipInventory = GetComponent<ShipInventory>();
        m_ShipUI = GetComponent<ShipUI>();

        m_ShipMovement.SetNetworkShip(this);
        m_ShipArchitecture.SetNetworkShip(this);
        m_ShipInventory.SetNetworkShip(this);

        if (IsOwner)
        {
            clientShip = this;
            gameObject.AddComponent<AudioListener>();
        }

        m_ShipOwnerUsername.OnValueChanged = OnUsernameChanged;
        m_InCreationMode.OnValueChanged = OnCreationModeChanged;
        m_ShipName.OnValueChanged = OnShipNameChanged;
        m_InventoryLimitType.OnValueChanged = OnInventoryLimitTypeChanged;

        if (IsServer)
        {
            m_ShipOwnerUsername.Value = NetworkConnections.Instance.GetUsernameOf(OwnerClientId);
            ShipLoader.Instance.LoadEveryoneTo(new ulong[] { OwnerClientId });
        }
        else
        {
            SetUsername(m_ShipOwnerUsername.Value.ToString());
        }

        InitAllScripts();
        TeleportToSpawn();

        // DEBUG SET LIMIT INVENTORY : 
        if (IsServer)
            m_InventoryLimitType.Value = (int)m_InventoryLimitTypeDEBUG;


        m_Initialized = true;
    }

    public override void OnNetworkDespawn()
    {
        NetworkConnections.Instance.RemoveShip(this);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.B) && IsOwner)
        {
            if (InCreationMode)
            {
                InitShip();
                AskLoadShip(ToSave(), "");
            }

            AskCreationMode_ServerRpc(!InCreationMode);
        }
    }

    private void FixedUpdate()
    {
        if (!m_Initialized) return;

        if (IsHost || IsServer)
        {
            if (!InCreationMode)
            {
                m_ShipMovement.NextStep();


                // On met à jour les informations récupérée par le vaisseau...
                m_ShipVelocity.Value = m_ShipMovement.GetVelocity();
                m_ShipAngularVelocity.Value = m_ShipMovement.GetAngularVelocity();
            }
        }
    }

    /// <summary>
    /// Iniatilisation liés au composants du vaisseau.
    /// </summary>
    public void InitShip()
    {
        m_ShipComponentList = gameObject.GetComponentsInChildren<ShipComponentBase>().ToList();
        m_InputComponents = Enumerable.Repeat(false, ShipComponentList.Count).ToList();

        m_ShipMovement.InitShip();
    }

    public void TeleportToSpawn()
    {
        m_ShipMovement.TeleportToSpawn();
    }

    public void AskLoadShip(string name)
    {
        List<ShipComponentObjectSerializable> serializableComponents = ShipLoader.Instance.LoadShip(name);

        if (serializableComponents != null)
        {
            AskLoadShip(serializableComponents, name);
        }
        else
        {
            Debug.LogWarning($"Impossible de synchroniser le vaisseau {name}.");
        }
    }

    public void AskLoadShip(List<ShipComponentObjectSerializable> datas, string name = "")
    {

        OnAskedLoadShip_ServerRpc(datas.ToArray(), name);
    }

    public void ServerSideRefreshShip(ulong[] targets)
    {
        if (m_ShipDatas != null && m_ShipDatas.Count != 0)
        {
            ClientRpcParams param = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = targets
                }
            };
            OnReceiveLoadShip_ClientRpc(m_ShipDatas.ToArray(), param);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (IsOwner && !focus)
        {
            AskStopAllInput();
        }
    }

    public void AskInput(ulong compInstanceID, bool keyState)
    {
        OnAskingInput_ServerRpc(compInstanceID, keyState);
    }

    public void AskStopAllInput()
    {
        OnAskingStopAllInput_ServerRpc();
    }

    private void InitAllScripts()
    {
        if (IsClient && IsOwner)
        {
            MouseControlledRotation.Instance.SetClientShip(this);
            ShipLoader.Instance.SetClientShip(this);
        }
    }

    private void SetUsername(string username)
    {
        m_ShipUI.SetUsername(username);
    }

    private void SetShipName(string name)
    {
        m_ShipUI.SetShipName(name);
    }

    private void SetQuantumActivated(bool isActivated)
    {

        m_QuantumActivated = isActivated;
        OnQuantumStateChangedAction?.Invoke(isActivated);
    }

    /// <summary>
    /// Demande au serveur de téléporter le vaisseau à son spawn. (Très pratique si bloqué d'un dock / en dehors de la salle.)
    /// </summary>
    public void AskTeleportSpawn()
    {
        OnAskingTeleportToSpawn_ServerRpc(OwnerClientId);
    }

    /// <summary>
    /// Affichage des informations du vaisseau dans la console, et dans le presse papier.
    /// </summary>
    public void GetSerializedDatas()
    {
        if (IsOwner)
        {
            string serializedShip = ToSerialized();
            GUIUtility.systemCopyBuffer = serializedShip;

            Debug.Log($"Vaisseau serialisée (pour sauvegarde, déjà dans le presse-papier) : \n{serializedShip}");
        }
    }

    /// <summary>
    /// Liste de composants serializés, pour sauvegarder le vaisseau avec l'objet sérializable, mais pas le vaisseau directement.
    /// </summary>
    public List<ShipComponentObjectSerializable> ToSave()
    {
        return m_ShipComponentList.Select(c => c.ToSerializable()).ToList();
    }

    /// <summary>
    /// String (joli string) avec tout les composants du vaisseau en Json. 
    /// </summary>
    public string ToSerialized()
    {
        return ShipSerializer.SerializeShip(ToSave());
    }

    /// <summary>
    /// Modifie le compsoant à un index.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="keyState"></param>
    private void SetInput(int index, bool keyState)
    {
        InputComponents[index] = keyState;
        ShipComponentList[index].SetInput(keyState);
    }

    private bool IsValidComponentIndex(ulong compInstanceID)
    {
        return compInstanceID < (ulong)m_ShipComponentList.Count
            && compInstanceID < (ulong)m_InputComponents.Count;
    }

    /// <summary>
    /// Désactive tout les composants
    /// </summary>
    private void StopAllInput()
    {
        for (int i = 0; i < m_InputComponents.Count; i++)
        {
            SetInput(i, false);
        }
    }

    private void OnUsernameChanged(FixedString64Bytes oldValue, FixedString64Bytes newValue)
    {
        SetUsername(newValue.ToString());
    }

    private void OnShipNameChanged(FixedString128Bytes oldValue, FixedString128Bytes newValue)
    {
        SetShipName(newValue.ToString());
    }

    private void OnCreationModeChanged(bool oldValue, bool newValue)
    {
        InitShip();
        OnCreationModeChangedAction?.Invoke(newValue);
    }

    public void OnInventoryLimitTypeChanged(int oldValue, int newValue)
    {
        Debug.Log($"[LOG] Ship {OwnerClientId} changed his inventory limit type to {(InventoryLimitType)newValue}");
        OnInventoryLimitTypeChangedAction?.Invoke((InventoryLimitType)newValue);
    }

    /// <summary>
    /// (Serveur uniquement) Téléporte un vaisseau serveurside à son spawn.
    /// </summary>
    /// <param name="id"></param>
    [ServerRpc]
    public void OnAskingTeleportToSpawn_ServerRpc(ulong id)
    {
        NetworkShip ship = NetworkConnections.Instance.GetShip(id);
        if (ship != null)
        {
            ship.TeleportToSpawn();
        }
    }

    /// <summary>
    /// (Serveur Uniquement) Active ou désactive le mode création du vaisseau.
    /// </summary>
    /// <param name="inCreationMode"></param>
    [ServerRpc]
    public void AskCreationMode_ServerRpc(bool inCreationMode)
    {
        m_InCreationMode.Value = inCreationMode;
        m_ShipMovement.SetKinematic(inCreationMode, false);
    }

    /// <summary>
    /// (Serveur uniquement) Envoyer un input coté serveur, qui sera ensuite envoyé aux autres clients.
    /// </summary>
    /// <param name="compInstanceID"></param>
    /// <param name="keyState"></param>
    [ServerRpc]
    public void OnAskingInput_ServerRpc(ulong compInstanceID, bool keyState)
    {
        if (!IsValidComponentIndex(compInstanceID))
        {
            return;
        }

        int index = (int)compInstanceID;
        SetInput(index, keyState);
        OnAskingInput_ClientRpc(compInstanceID, keyState);

        if (ShipComponentList[index].IsQuantum)
        {
            SetQuantumActivated(keyState);
        }
    }

    /// <summary>
    /// (Serveur Uniquement) Reçoit un vaisseau à charger et l'envoie à tous les clients.
    /// </summary>
    /// <param name="datas"></param>
    /// <param name="shipName"></param>
    /// <param name="param"></param>
    [ServerRpc]
    public void OnAskedLoadShip_ServerRpc(ShipComponentObjectSerializable[] datas, FixedString128Bytes shipName, ServerRpcParams param = default)
    {
        m_ShipDatas = datas.ToList();
        m_ShipName.Value = shipName;
        OnReceiveLoadShip_ClientRpc(datas);

        Debug.Log($"Vaisseau de {param.Receive.SenderClientId} reçu, nom du vaisseau : {shipName}, données du vaisseau : {datas}");
    }

    /// <summary>
    /// (Serveur Uniquement) Permet de désactiver un vaisseau à distance serveurside.
    /// </summary>
    [ServerRpc]
    public void OnAskingStopAllInput_ServerRpc()
    {
        StopAllInput();
        SetQuantumActivated(false);
        OnAskingStopAllInput_ClientRpc();
    }




    /// <summary>
    /// (Client Uniquement) Chaque client envoie un input à tout les autres joueurs.
    /// </summary>
    /// <param name="compInstanceID"></param>
    /// <param name="keyState"></param>
    [ClientRpc]
    public void OnAskingInput_ClientRpc(ulong compInstanceID, bool keyState)
    {
        if (!IsValidComponentIndex(compInstanceID))
        {
            return;
        }

        int index = (int)compInstanceID;
        SetInput(index, keyState);

        // Envoyer seulement les inputs des propulseurs quantiques pour les effets de distorsions des autres joueurs
        if (ShipComponentList[index].IsQuantum)
        {
            SetQuantumActivated(keyState);
        }
    }

    /// <summary>
    /// (Client Uniquement) Charger à un nouveau joueur tout les ships chargés sur le serveur.
    /// </summary>
    /// <param name="datas">Composants du vaisseau</param>
    /// <param name="param">Nouveau joueur</param>
    [ClientRpc]
    public void OnReceiveLoadShip_ClientRpc(ShipComponentObjectSerializable[] datas, ClientRpcParams param = default)
    {
        Debug.Log($"Vaisseau de {param.Send.TargetClientIds} reçu, données du vaisseau : {datas}. création du vaisseau");
        m_ShipDatas = datas.ToList();
        m_ShipArchitecture.CreateShip(datas.ToList());
    }

    /// <summary>
    /// (Client Uniquement) Désactiver un vaisseau à disance clientside.
    /// </summary>
    [ClientRpc]
    public void OnAskingStopAllInput_ClientRpc()
    {
        SetQuantumActivated(false);
        StopAllInput();
    }
}
