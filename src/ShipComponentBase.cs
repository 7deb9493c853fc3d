/*
 * Defines the shared base for ship parts, plus the metadata and network layout structs they use.
 * In Awake each part adds its own outline and looping 3D audio source and starts active. After
 * InitializeComponent gives the part an owner ship and id, OnEnable subscribes its mode hooks to
 * that ship's events. Each active frame, WhileActive polls the assigned key on the owning client
 * and sends changes to the ship through AskInput. The confirmed state comes back through SetInput,
 * which calls the subclass key hooks. Editing calls move and turn the part on snapped steps inside
 * a cube, and ToSerializable packs its layout.
 */
using UnityEngine;
using Unity.Netcode;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Flags describing a part; ToDictionary turns every public bool field into a name-to-value entry
/// for search.
/// </summary>
[Serializable]
public struct ShipComponentMetadata
{
    [Header("Quantum")]
    public bool IsQuantum;

    [Header("Standards")]
    public bool NormA;
    public bool NormB;
    public bool NormC;

    /// <summary>
    /// Reflection picks up any public bool instance field, so a new flag appears without changes
    /// here, e.g. {"IsQuantum": false, "NormA": true, "NormB": false, "NormC": false}.
    /// </summary>
    public readonly Dictionary<string, bool> ToDictionary()
    {
        Dictionary<string, bool> dictionary = new Dictionary<string, bool>();

        foreach (var field in typeof(ShipComponentMetadata).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(bool))
            {
                dictionary[field.Name] = (bool)field.GetValue(this);
            }
        }

        return dictionary;
    }
}

/// <summary>
/// One part's layout for network transfer: data id, key, two rotation angles and local position.
/// </summary>
[Serializable]
public struct ShipComponentObjectSerializable : INetworkSerializable
{
    public int componentID;
    /// <summary>
    /// The KeyCode stored as its int value, as written by ToSerializable.
    /// </summary>
    public int componentAssignedKey;
    /// <summary>
    /// Alpha is the local Euler Y angle and beta the local Euler Z angle, in degrees.
    /// </summary>
    public float alphaRotation;
    public float betaRotation;
    public float xPosition;
    public float yPosition;
    public float zPosition;

    /// <summary>
    /// The same method writes or reads depending on the serializer, so both ends must keep this
    /// exact field order and any new field must be added here.
    /// </summary>
    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        serializer.SerializeValue(ref componentID);
        serializer.SerializeValue(ref componentAssignedKey);
        serializer.SerializeValue(ref alphaRotation);
        serializer.SerializeValue(ref betaRotation);
        serializer.SerializeValue(ref xPosition);
        serializer.SerializeValue(ref yPosition);
        serializer.SerializeValue(ref zPosition);
    }
}

public abstract class ShipComponentBase : MonoBehaviour, IShipComponent, ISearchable
{
    [Header("Component Data")]
    [SerializeField] private ShipComponent          m_ShipComponentData;
    /// <summary>
    /// Set once by InitializeComponent and sent with AskInput to identify this part to its ship.
    /// </summary>
    public ulong                                    ComponentInstanceID         { get; private set; }

    private KeyCode                                 m_AssignedKey;

    #region Getters
    public bool                                     IsQuantum => ShipComponentData.Metadata.IsQuantum;

    [Header("Audios")] 
    [SerializeField] private AudioClip              m_DefaultComponentSound;
    private AudioSource                             m_ShipAudioSource;
    public AudioSource                              ShipAudioSource => m_ShipAudioSource;

    /// <summary>
    /// Holds the state last delivered through SetInput, not the raw keyboard state.
    /// </summary>
    private bool                                    m_IsAssignedKeyPressed;

    private Outline                                 m_Outline;
    private bool                                    m_IsHover;
    private bool                                    m_IsSelected;

    private NetworkShip                             m_NetworkShip;
    public NetworkShip                              NetworkShipOwner            => m_NetworkShip;
    /// <summary>
    /// Needs an owner ship; unlike IsOwner this has no null check.
    /// </summary>
    public ShipMovement                             ShipMovementOfOwner         => m_NetworkShip.ClientShipMovement;
    public ShipComponent                            ShipComponentData           => m_ShipComponentData;

    private bool                                    m_IsActive;

    public bool                                     IsAssignedKeyPressed        => m_IsAssignedKeyPressed;
    /// <summary>
    /// False before an owner is set, so HandleInput polls no keys on unowned parts.
    /// </summary>
    public bool                                     IsOwner                     => (m_NetworkShip != null) ? m_NetworkShip.IsOwner : false;
    public KeyCode                                  AssignedKey                 => m_AssignedKey;

    /// <summary>
    /// These three fall back to "[NULL]", -1 and null when no data asset is assigned.
    /// </summary>
    public string                                   ComponentName               => m_ShipComponentData != null ? m_ShipComponentData.Name : "[NULL]";
    public int                                      ComponentID                 => m_ShipComponentData != null ? m_ShipComponentData.ID : -1;
    public Sprite                                   ShipComponentPreview        => m_ShipComponentData != null ? m_ShipComponentData.previewSprite : null;

    public bool                                     IsReactor                   => IsComponentOfType(ShipComponentType.Reactor);
    public bool                                     IsAirbrake                  => IsComponentOfType(ShipComponentType.Airbrakes);
    public bool                                     IsBody                      => IsComponentOfType(ShipComponentType.Body);
    public bool                                     IsMiscellaneous             => IsComponentOfType(ShipComponentType.Miscellaneous);

    /// <summary>
    /// Unity reports Euler angles in 0..360; each setter reads the current angles, replaces one
    /// axis and rebuilds the rotation.
    /// </summary>
    public float                                    AlphaRotation               { get => transform.localRotation.eulerAngles.y;     set { Vector3 rotation = transform.localRotation.eulerAngles; rotation.y = value; transform.localRotation = Quaternion.Euler(rotation); } }
    public float                                    BetaRotation                { get => transform.localRotation.eulerAngles.z;     set { Vector3 rotation = transform.localRotation.eulerAngles; rotation.z = value; transform.localRotation = Quaternion.Euler(rotation); } }
    /// <summary>
    /// Each position setter changes one local axis and keeps the other two.
    /// </summary>
    public float                                    XPosition                   { get => transform.localPosition.x;                 set { Vector3 position = transform.localPosition; position.x = value; transform.localPosition = position; } }
    public float                                    YPosition                   { get => transform.localPosition.y;                 set { Vector3 position = transform.localPosition; position.y = value; transform.localPosition = position; } }
    public float                                    ZPosition                   { get => transform.localPosition.z;                 set { Vector3 position = transform.localPosition; position.z = value; transform.localPosition = position; } }
    #endregion

    private SearchableMetadata                      m_ElementSearchableMetadata;
    public SearchableMetadata                       ElementSearchableMetadata { get => m_ElementSearchableMetadata; set => m_ElementSearchableMetadata = value; }

    /// <summary>
    /// Guards against a second initialization and against event subscription before an owner ship
    /// exists.
    /// </summary>
    private bool                                    m_IsShipComponentInitialized;

    #region Prototypes
    public abstract void                            OnCreationModeChanged(bool newValue);
    public abstract void                            OnQuantumStateChanged(bool quantumState);

    public abstract void                            OnComponentKeyPressed();
    public abstract void                            OnComponentKeyReleased();

    public abstract void                            OnComponentActivated();
    public abstract void                            OnComponentDeactivated();

    /// <summary>
    /// Every assignment calls a hook, even when the value does not change.
    /// </summary>
    public bool                                     IsActive 
    {
        get => m_IsActive;
        set
        {
            m_IsActive = value;
            if(m_IsActive)
            {
                OnComponentActivated();
            }
            else
            {
                OnComponentDeactivated();
            }
        }
    }

    protected virtual void  Reset()
    {
        m_AssignedKey = KeyCode.None;
    }
    #endregion

    #region Unity Behaviours
    protected virtual void Awake()
    {
        // Making the part active here runs OnComponentActivated during Awake, before any subclass
        // Start, so those hooks must not need Start-time fields.
        IsActive = true;
        m_IsShipComponentInitialized = false;

        // The outline stays disabled until UpdateOutline finds the part hovered or selected.
        m_Outline = gameObject.AddComponent<Outline>();
        m_Outline.OutlineWidth = 10;
        m_Outline.OutlineMode = Outline.Mode.OutlineAll;
        m_Outline.enabled = false;

        // Fully 3D sound that fades linearly to silence at 20 units and loops, and only starts
        // when a subclass calls Play.
        m_ShipAudioSource = gameObject.AddComponent<AudioSource>();
        m_ShipAudioSource.playOnAwake = false;
        m_ShipAudioSource.rolloffMode = AudioRolloffMode.Linear;
        m_ShipAudioSource.spatialBlend = 1;
        m_ShipAudioSource.minDistance = 0;
        m_ShipAudioSource.maxDistance = 20;
        m_ShipAudioSource.loop = true;

        m_ShipAudioSource.clip = m_DefaultComponentSound;

        // IsActive is already true, so SetInput(false) calls the subclass OnComponentKeyReleased
        // during Awake.
        SetHover(false);
        SetSelection(false);
        SetInput(false);
    }

    protected virtual void Start()
    {
        // Repeats the subscription for parts initialized after Unity's own OnEnable but before
        // Start.
        OnEnable();
    }

    protected virtual void OnEnable()
    {
        // Subscribes only once an owner ship exists, since m_NetworkShip is null before that.
        if(m_IsShipComponentInitialized)
        {
            m_NetworkShip.OnCreationModeChangedAction += OnCreationModeChanged;
            m_NetworkShip.OnQuantumStateChangedAction += OnQuantumStateChanged;
        }
    }

    protected virtual void OnDisable()
    {
        // Removes the same two handlers that OnEnable added.
        if(m_IsShipComponentInitialized)
        {
            m_NetworkShip.OnCreationModeChangedAction -= OnCreationModeChanged;
            m_NetworkShip.OnQuantumStateChangedAction -= OnQuantumStateChanged;
        }
    }

    /// <summary>
    /// Override and don't make a call to parent if you don't want that when the component is not active, it keep working
    /// </summary>
    protected virtual void Update()
    {
        if (IsActive)
        { 
            WhileActive();
        }
    }

    #endregion

    public void GenerateSearchableMetadata()
    {
        // Needs ShipComponentData assigned; the name and metadata flags become the search entry.
        ElementSearchableMetadata = new SearchableMetadata(ShipComponentData.Name, ShipComponentData.Metadata.ToDictionary());
    }

    /// <summary>
    /// A second call only logs a warning and keeps the first id and owner; event subscription is
    /// left to OnEnable and Start.
    /// </summary>
    public void InitializeComponent(NetworkShip owner, ulong id)
    {
        if (!m_IsShipComponentInitialized)
        {
            ComponentInstanceID = id;
            SetNetworkShip(owner);
            m_IsShipComponentInitialized = true;
        }
        else
        {
            Debug.LogWarning($"Component {ComponentInstanceID} already initialized and the ID can't be modified.");
        }
    }

    /// <summary>
    /// Only replaces the reference and leaves event subscriptions as they are.
    /// </summary>
    public void SetNetworkShip(NetworkShip networkShip)
    {
        m_NetworkShip = networkShip;
    }

    /// <summary>
    /// Setter of the assignedKey of the object
    /// </summary>
    /// <param name="code">New key</param>
    public void SetAssignedKey(KeyCode code)
    {
        // Only stored; HandleInput starts polling the new key on the next active frame.
        m_AssignedKey = code;
    }

    /// <summary>
    /// Change the position and rotation of the object but without the transform
    /// Set only relativly to his position and rotation
    /// </summary>
    /// <param name="x">New position on local X axis</param>
    /// <param name="y">New position on local Y axis</param>
    /// <param name="z">New position on local Z axis</param>
    /// <param name="alpha">New position on local Alpha rotation</param>
    /// <param name="beta">New position on local Beta rotation</param>
    public void SetPosRot(float x, float y, float z, float alpha, float beta)
    {
        // Unlike TranslateComponent and RotateComponent, these values are applied without snapping
        // or clamping.
        XPosition = x;
        YPosition = y;
        ZPosition = z;
        AlphaRotation = alpha;
        BetaRotation = beta;
    }

    /// <summary>
    /// Handle assignedKey inputs to activate or deactivate the component
    /// </summary>
    private void HandleInput()
    {
        // Only the owning client polls keys; other copies get their state through SetInput.
        if (!IsOwner)
            return;

        // HasBeenPressed
        if (Input.GetKeyDown(m_AssignedKey))
        {
            // The press is not applied locally; it goes through the ship with this part's id, and
            // the hooks run when SetInput is called.
            OnAssignedKeyPressed();
        }
        // HasBeenReleased
        else if (Input.GetKeyUp(m_AssignedKey))
        {
            OnAssignedKeyReleased();
        }
    }

    private void    UpdateOutline()
    {
        // Hover wins over selection, so a part that is both hovered and selected shows the hover
        // color.
        if(m_IsHover)   {   SetOutline(1);  }
        else if(m_IsSelected) { SetOutline(2); }
        else    {   SetOutline(0);  }
    }

    private void SetOutline(int index)
    {
        // Index 0 disables the outline; any index other than 1 or 2 uses the not-selected color.
        m_Outline.enabled = (index != 0);
        m_Outline.OutlineColor = index switch
        {
            0 => ShipCreator.NotSelectedColor,
            1 => ShipCreator.HoverColor,
            2 => ShipCreator.SelectedColor,
            _ => ShipCreator.NotSelectedColor,
        };
    }

    public bool IsComponentOfType(ShipComponentType type)
    {
        // False when no data asset is assigned, so all the Is... type checks are false then.
        return m_ShipComponentData != null && m_ShipComponentData.ComponentType == type;
    }

    public void SetInput(bool keyState)
    {
        // The state is recorded even while inactive, but the hooks only run for active parts.
        m_IsAssignedKeyPressed = keyState;

        if (!IsActive)
            return;

        if (keyState)
            OnComponentKeyPressed();
        else
            OnComponentKeyReleased();
    }

    private void OnAssignedKeyPressed()
    {
        m_NetworkShip.AskInput(ComponentInstanceID, true);
    }

    private void OnAssignedKeyReleased()
    {
        m_NetworkShip.AskInput(ComponentInstanceID, false);
    }

    public void SetHover(bool isHover)
    {
        // Hover and selection only store flags; the outline changes on the next active frame, when
        // WhileActive runs UpdateOutline.
        m_IsHover = isHover;
    }

    public void SetSelection(bool isSelected)
    {
        m_IsSelected= isSelected;
    }

    public void TranslateComponent(float x, float y, float z)
    {
        transform.localPosition += new Vector3(x, y, z);
        // The new position is snapped to the creator's position step first and then clamped to the
        // allowed cube.
        transform.localPosition = Utilities.Utilities.SnapToStep(transform.localPosition, ShipCreator.Instance.PositionSteps);
        SetTransformRestrictions();
    }

    public void SetTransformRestrictions()
    {
        float maxSize = ShipCreator.Instance.MaxSizeSquare;
        Vector3 pos = transform.localPosition;
        // Each axis is clamped to ±MaxSizeSquare, e.g. a limit of 3 turns (4, -5, 1) into (3, -3,
        // 1).
        pos.x = Mathf.Clamp(pos.x, -maxSize, maxSize);
        pos.y = Mathf.Clamp(pos.y, -maxSize, maxSize);
        pos.z = Mathf.Clamp(pos.z, -maxSize, maxSize);
        transform.localPosition = pos;
    }

    public void RotateComponent(float x, float y, float z)
    {
        transform.localEulerAngles += new Vector3(x, y, z);
        // The angles are snapped to the rotation step; the position clamp that follows only
        // re-applies the cube limits.
        transform.localEulerAngles = Utilities.Utilities.SnapToStep(transform.localEulerAngles, ShipCreator.Instance.RotationSteps);
        SetTransformRestrictions();
    }

    public ShipComponentObjectSerializable ToSerializable()
    {
        var data = new ShipComponentObjectSerializable();

        data.componentID = ComponentID;
        // The key is stored as its integer value so it fits the int field.
        data.componentAssignedKey = (int)m_AssignedKey;
        data.alphaRotation = AlphaRotation;
        data.betaRotation = BetaRotation;
        data.xPosition = XPosition;
        data.yPosition = YPosition;
        data.zPosition = ZPosition;

        return data;
    }

    /// <summary>
    /// Called every frame when the object is active
    /// </summary>
    public virtual void WhileActive()
    {
        // Input is read before the outline is refreshed, each frame the part is active.
        HandleInput();
        UpdateOutline();
    }

    public virtual void OnImpact(Transform author)
    {
        // The default only logs; subclasses override it to react, and it needs ShipComponentData
        // assigned for the name.
        Debug.LogWarning($"Component [{ShipComponentData.Name}] impact with [{author.name}].");
    }


    public void OnCollisionEnter(Collision collision)
    {
        // Check if the impact component is a solid impact
        if (collision.gameObject.TryGetComponent(out ColliderAuthor component) && component.IsSolidImpact)
        {
            // Only colliders with a ColliderAuthor whose author is on the Solid Impact layer
            // count; the author transform is passed on, not the collided object.
            OnImpact(component.Author);
        }
    }
}
