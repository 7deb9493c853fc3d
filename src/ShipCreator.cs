/*
 * Runs an in-game ship editor UI that is active only while the local networked ship is in creation
 * mode. Each frame it raycasts from the mouse to hover the player's own components, selects one on
 * left click, and edits one chosen coordinate (x, y, z, alpha, beta) through keys, a slider, an
 * input field, copy/paste and mirror buttons. The slider works in whole steps: positions are
 * divided by timeToAddPosition and rotations by timeToAddRotation, and slider writes multiply
 * back. A coroutine-driven panel captures a key to bind to the selected component, and
 * isWaitingForAssignedKey suspends hover, clicks and keyboard edits meanwhile. The shop is built
 * from a guild-to-components dictionary created once in Start and is refreshed when search filters
 * change or regenerated when the inventory limit changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

using static Utilities.Utilities;

/// <summary>
/// Singleton MonoBehaviour: the static instance is assigned in Awake, so the static color
/// properties and Instance are null-backed before then.
/// </summary>
public class ShipCreator : MonoBehaviour
{
    #region Variables

    [Header("Camera")]
    [SerializeField] private Camera mainCamera;

    [Header("UI")]
    [SerializeField] private GameObject shipCreatorGameObject;
    /// <summary>
    /// Faded toward alpha 1 while in creation mode and set straight to 0 when leaving it.
    /// </summary>
    [SerializeField] private CanvasGroup shipCreatorCanvasGroup;
    /// <summary>
    /// Indexed by OpenPanel: 0 is the transformation panel, 1 the shop, which is regenerated on
    /// opening, and 2 the information panel opened by SelectComponentInfo.
    /// </summary>
    [SerializeField] private List<GameObject> panels;
    [SerializeField] private List<Button> tabButtons;

    [Header("Inputs")]
    [SerializeField] private KeyCode keyAdditive;
    [SerializeField] private KeyCode keySubtractive;
    [SerializeField] private KeyCode keyDelete;
    
    [Header("Components Attributes")]
    [SerializeField] Color notSelectedColor;
    [SerializeField] Color hoverColor;
    [SerializeField] Color selectedColor;
    
    /// <summary>
    /// timeToAddPosition and timeToAddRotation are step sizes: slider values count steps of them,
    /// keys move by one of them, and both are used as divisors, so neither may be zero.
    /// </summary>
    [Header("Component Transformations")]
    [SerializeField] private float timeToAddPosition;
    [SerializeField] private float timeToAddRotation;
    /// <summary>
    /// Typed positions are accepted only within plus or minus MaxSizeSquare, and half of it,
    /// expressed in position steps, bounds the slider.
    /// </summary>
    public float MaxSizeSquare;

    [SerializeField] private float AxesSensibility;

    [SerializeField] private GameObject componentTransformSelectedPanel;
    [SerializeField] private GameObject componentTransformNotSelectedPanel;

    // DON'T SERIALIZE TO AVOID RUNTIME MODIFICATION
    private float? copyBufferPosition = null;
    /// <summary>
    /// Separate buffers mean a copied x can be pasted into y or z but never into alpha or beta;
    /// while a buffer is null, pasting into that group does nothing.
    /// </summary>
    private float? copyBufferRotation = null;

    [SerializeField] TMP_Text componentCoordinateX;
    [SerializeField] TMP_Text componentCoordinateY;
    [SerializeField] TMP_Text componentCoordinateZ;
    [SerializeField] TMP_Text componentCoordinateA;
    [SerializeField] TMP_Text componentCoordinateB;
    [SerializeField] TMP_Text componentAssignedKey;

    /// <summary>
    /// Indexed by coordinate value minus one for values 1 to 5, matching the loop in
    /// UnselectAllSelectionnableCoordinateButtons.
    /// </summary>
    [SerializeField] private List<Image> componentSelectionnableCoordinateImages;

    [SerializeField] Color selectedColorButton;
    [SerializeField] Color notSelectedColorButton;

    /// <summary>
    /// Shown only when a component and a coordinate are both selected.
    /// </summary>
    [SerializeField] private GameObject sliderPanelValue;
    [SerializeField] Slider sliderTransformationValue;
    [SerializeField] TMP_InputField inputFieldTransformationValue;
    
    [Header("Component Transformation: Key binding")]
    [SerializeField] private CanvasGroup keyBindingCanvasGroup;
    /// <summary>
    /// Index 0 is the "waiting for a key" view and index 1 the confirmation view holding the
    /// captured key.
    /// </summary>
    [SerializeField] private List<GameObject> keyBindingInnerPanel;
    [SerializeField] private TMP_Text assignedKeyOnWaitingForInput;
    /// <summary>
    /// Hidden for body components, which cannot receive a key.
    /// </summary>
    [SerializeField] private GameObject setAssignedKeyButton;

    [Header("Component Shop")]
    [SerializeField] Transform shopPanel;
    [SerializeField] private GameObject guildNamePrefab;
    [SerializeField] private GameObject containerPrefab;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private GameObject noResultFoundText;

    [Header("Component Informations")]
    [SerializeField] private TMP_Text tmpInformations;
    [SerializeField] private Image imagePreview;
    [SerializeField] private GameObject componentInformationsSelectedPanel;
    [SerializeField] private GameObject componentInformationsNotSelectedPanel;

    #region Properties

    // Creation Properties
    private ShipComponent m_SelectedInfoShipComponent;
    /// <summary>
    /// The setter immediately rebuilds the information text, which dereferences the new value, so
    /// assigning null throws.
    /// </summary>
    public ShipComponent SelectedInfoShipComponent
    {
        get => m_SelectedInfoShipComponent;
        set
        {
            m_SelectedInfoShipComponent = value;
            UpdateInformation();
        }
    }

    /// <summary>
    /// Raised while slider bounds change so that value changes caused by the slider clamping itself
    /// are not written into the component.
    /// </summary>
    private bool ignoresUpdateMinmaxSlider = false;
    /// <summary>
    /// The hovered component is never the selected one, because FindFirstShipComponent skips the
    /// selected component when choosing a hover.
    /// </summary>
    private ShipComponentBase m_SelectedShipComponent = null;
    private ShipComponentBase m_HoverShipComponent = null;

    /// <summary>
    /// With none, keyboard edits are skipped and the value slider is hidden.
    /// </summary>
    private ShipCoordinateType m_SelectedCoordinate = ShipCoordinateType.none;
    
    //keyShipBuilder Properties
    public int maxHits = 16;
    public bool useLocalAxes = true;

    /// <summary>
    /// Built once in Start; GenerateShop walks it on every regeneration.
    /// </summary>
    private Dictionary<Guild, List<ShipComponentBase>> guildToListComponents;
    /// <summary>
    /// guildContainers and containers are filled together in GenerateShop and cleared at its start,
    /// so they always describe the current shop children.
    /// </summary>
    private List<ShopGuildContainer> guildContainers;

    private List<RectTransform> containers;

    /// <summary>
    /// These read the singleton, so they fail if used before Awake has run.
    /// </summary>
    public static Color NotSelectedColor => instance.notSelectedColor;
    public static Color HoverColor => instance.hoverColor;
    public static Color SelectedColor => instance.selectedColor;
    public float PositionSteps => timeToAddPosition;
    public float RotationSteps => timeToAddRotation;
    public static ShipCreator Instance => instance;
    #endregion

    #endregion

    /// <summary>
    /// True only while m_HoverShipComponent holds a valid hover; DetectOnInput relies on it before
    /// using that field.
    /// </summary>
    private bool isHoveringShipComponent = false;
    private RaycastHit[] hits;
    private bool isWaitingForAssignedKey = false;
    private static ShipCreator instance;
    /// <summary>
    /// Holds the captured key between the capture coroutine and ValidateTempKeyCode or
    /// DenyTempKeyCode.
    /// </summary>
    private KeyCode tempKeyCode;
    /// <summary>
    /// Handle of the running fade, kept so a new open or close can stop it before starting its own.
    /// </summary>
    private Coroutine coroutineAnimateAssignedKeyPanel;

    #region Methods

    #region Majeurs

    private void Awake()
    {
        // If several instances awake, the last one becomes the singleton.
        instance = this;
    }

    private void Start()
    {
        guildContainers = new List<ShopGuildContainer>();
        containers = new List<RectTransform>();

        ignoresUpdateMinmaxSlider = false;

        m_SelectedShipComponent = null;
        m_HoverShipComponent = null;
        m_SelectedInfoShipComponent = null;

        isHoveringShipComponent = false;

        m_SelectedCoordinate = ShipCoordinateType.none;
        
        // Allocated once so RaycastNonAlloc makes no per-frame allocation; changing maxHits after
        // Start has no effect, and hits beyond the buffer size are dropped.
        hits = new RaycastHit[maxHits];

        // Needs ShipLoader.Instance and its database to be ready by Start.
        guildToListComponents = GenerateShipComponentDictionary(ShipLoader.Instance.databaseComponents);

        // Starts with the key-binding panel hidden without animation and the waiting flag cleared.
        CloseAssignedKeyPanel(false);
    }

    private void OnEnable()
    {
        ShopSearchSystem.Instance.OnFiltersUpdated += UpdateShop;
        // The inventory subscription happens only if the local ship exists at enable time; it is
        // not retried later.
        if (NetworkShip.Me)
        {
            NetworkShip.Me.OnInventoryLimitTypeChangedAction += GenerateShopByInventoryLimit;
        }
    }
    private void OnDisable()
    {
        ShopSearchSystem.Instance.OnFiltersUpdated -= UpdateShop;
        if (NetworkShip.Me)
        {
            NetworkShip.Me.OnInventoryLimitTypeChangedAction -= GenerateShopByInventoryLimit;
        }
    }

    #region Updates

    private void Update()
    {
        // Without a local ship the editor is hidden and no input is read.
        if (NetworkShip.Me == null)
        {
            shipCreatorGameObject.SetActive(false);
            return;
        }

        if (NetworkShip.Me.InCreationMode)
        {
            // Hover is computed before the click check so a click this frame uses this frame's
            // hover.
            FindFirstShipComponent();
            DetectOnInput();

            // Moves alpha a fraction of the remaining gap each frame; at 60 fps that is about
            // 5/60, roughly 8 percent per frame.
            shipCreatorCanvasGroup.alpha = Mathf.Lerp(shipCreatorCanvasGroup.alpha, 1, 5f * Time.deltaTime);
            shipCreatorGameObject.SetActive(true);

            HandleComponentTransform();
        }
        else
        {
            // Leaving creation mode drops hover and selection and hides the UI instantly.
            DeselectAllShipComponents();
            shipCreatorCanvasGroup.alpha = 0;
            shipCreatorGameObject.SetActive(false);
        }
    }
    #endregion
    #region Copy
    public void CopyCoordinate()
    {
        if (m_SelectedCoordinate == ShipCoordinateType.none) return;

        // Needs a selected component whenever the coordinate is not none.
        float value = m_SelectedCoordinate switch
        {
            ShipCoordinateType.x => m_SelectedShipComponent.XPosition,
            ShipCoordinateType.y => m_SelectedShipComponent.YPosition,
            ShipCoordinateType.z => m_SelectedShipComponent.ZPosition,
            ShipCoordinateType.alpha => m_SelectedShipComponent.AlphaRotation,
            ShipCoordinateType.beta => m_SelectedShipComponent.BetaRotation,
            _ => 0.0f,
        };

        // The enum order decides the buffer: x through z go to the position buffer, alpha through
        // beta to the rotation buffer.
        if (ShipCoordinateType.x <= m_SelectedCoordinate && m_SelectedCoordinate <= ShipCoordinateType.z)
            copyBufferPosition = value;
        else if (ShipCoordinateType.alpha <= m_SelectedCoordinate && m_SelectedCoordinate <= ShipCoordinateType.beta)
            copyBufferRotation = value;

    }

    /// <summary>
    /// With coordinate none no case applies, but UpdateValuesVisual still reads the selected
    /// component, so one must be selected.
    /// </summary>
    public void PasteCoordinate()
    {
        switch (m_SelectedCoordinate)
        {
            case ShipCoordinateType.x:
                if (copyBufferPosition.HasValue)
                    m_SelectedShipComponent.XPosition = (float)copyBufferPosition; break;

            case ShipCoordinateType.y:
                if (copyBufferPosition.HasValue)
                    m_SelectedShipComponent.YPosition = (float)copyBufferPosition; break;

            case ShipCoordinateType.z:
                if (copyBufferPosition.HasValue)
                    m_SelectedShipComponent.ZPosition = (float)copyBufferPosition; break;

            case ShipCoordinateType.alpha:
                if (copyBufferRotation.HasValue)
                    m_SelectedShipComponent.AlphaRotation = (float)copyBufferRotation; break;

            case ShipCoordinateType.beta:
                if (copyBufferRotation.HasValue)
                    m_SelectedShipComponent.BetaRotation = (float)copyBufferRotation; break;
        }

        UpdateValuesVisual();
    }
    #endregion
    #region Panels

    public void OpenPanel(int index)
    {
        ClosePanels();
        panels[index].SetActive(true);

        //Open shop panel
        if (index == 1)
        {
          // The shop is rebuilt from scratch every time its tab is opened.
          GenerateShop();
        }

        // Every tab except transformation clears the scene selection and the chosen coordinate.
        if (index == 0) // if transformation
        {
            return;
        }
        else
        {
            DeselectAllShipComponents();
            // Passing none always ends with no coordinate: toggling the current one off or
            // confirming none, with all buttons reset.
            SelectSelectionnableCoordinate((int)ShipCoordinateType.none);
        }
    }

    public void ClosePanels()
    {
        foreach (GameObject panel in panels)
        {
            panel.SetActive(false);
        }
    }

    #endregion

    #region Transformation
    /// <summary>
    /// Runs every frame in creation mode: it first syncs panel visibility with the selections, then
    /// handles delete, step and duplicate keys.
    /// </summary>
    private void HandleComponentTransform()
    {
        bool shipComponentIsNotNull = m_SelectedShipComponent != null;
        bool infoShipComponentIsNotNull = m_SelectedInfoShipComponent != null;

        // Default information panel in shop
        componentTransformSelectedPanel.SetActive(shipComponentIsNotNull);
        componentTransformNotSelectedPanel.SetActive(!shipComponentIsNotNull);

        // Selected information panel in shop
        componentInformationsSelectedPanel.SetActive(infoShipComponentIsNotNull);
        componentInformationsNotSelectedPanel.SetActive(!infoShipComponentIsNotNull);

        // The value slider needs both a component and a coordinate to act on.
        sliderPanelValue.SetActive(shipComponentIsNotNull && m_SelectedCoordinate != ShipCoordinateType.none);

        // Keyboard edits are ignored while a key is being captured so the captured key does not
        // also edit the component.
        if (shipComponentIsNotNull && !isWaitingForAssignedKey)
        {
            // Delete takes priority over step keys pressed in the same frame.
            if (Input.GetKeyDown(keyDelete))
            {
                DeleteSelectedComponent();
            }
            else if (m_SelectedCoordinate != ShipCoordinateType.none)
            {
                float pos = 0;

                if (Input.GetKeyDown(keyAdditive))
                    pos = 1f;
                if (Input.GetKeyDown(keySubtractive))
                    pos = -1f;

                if (pos != 0)
                    AddCoordinatesToCurrentComponent(pos);
            }

            // D is fixed rather than configurable; it copies the selected component's local pose
            // onto a new part of the info component's type.
            if (Input.GetKeyDown(KeyCode.D))
            {
                DuplicateShipComponentToClientShip();
            }
        }

    }
    #endregion

    /// <summary>
    /// Both hover and selection lose their highlight before their references are cleared.
    /// </summary>
    private void DeselectAllShipComponents()
    {
        if (m_HoverShipComponent != null)
        { 
            m_HoverShipComponent.SetHover(false);
            m_HoverShipComponent.SetSelection(false);
            m_HoverShipComponent = null;
        }
        isHoveringShipComponent = false;

        if (m_SelectedShipComponent != null)
        {
            m_SelectedShipComponent.SetHover(false);
            m_SelectedShipComponent.SetSelection(false);
            m_SelectedShipComponent = null;
        }
    }

    /// <summary>
    /// Requires a non-null component; after switching, slider bounds, value texts and the key label
    /// are refreshed for it.
    /// </summary>
    private void SelectShipComponent(ShipComponentBase scbase)
    {
        m_SelectedShipComponent?.SetSelection(false);

        m_SelectedShipComponent = scbase;
        m_SelectedShipComponent.SetSelection(true);

        SetSliderMinMaxValues();
        UpdateValuesVisual();
        UpdateCurrentAssignedKey();
    }
    #endregion

    #region Input Interaction

    /// <summary>
    /// A click selects only what is hovered, and also shows that component's data in the
    /// information panel.
    /// </summary>
    private void DetectOnInput()
    {
        if (!isWaitingForAssignedKey && isHoveringShipComponent && Input.GetMouseButtonDown(0))
        {
            SelectShipComponent(m_HoverShipComponent);
            SelectedInfoShipComponent = m_SelectedShipComponent.ShipComponentData;
        }
    }

    /// <summary>
    /// Picks the first qualifying hit in buffer order; RaycastNonAlloc does not guarantee hits are
    /// sorted by distance.
    /// </summary>
    private void FindFirstShipComponent()
    {
        if (!isWaitingForAssignedKey)
        {
            Vector3 mousePos = Input.mousePosition;

            Ray ray = mainCamera.ScreenPointToRay(mousePos);
            bool foundComponent = false;

            // Only the first numberHit entries are valid; the rest of the buffer may hold stale
            // hits from earlier frames.
            int numberHit = Physics.RaycastNonAlloc(ray, hits);
            foreach (var hit in hits.Take(numberHit))
            {
                ShipComponentBase foundShipComponent = hit.collider.GetComponentInParent<ShipComponentBase>();

                // Only components the player owns qualify, and the selected one is skipped so it
                // stays highlighted as selected; once clicked, the former hover is cleared next
                // frame.
                if (foundShipComponent != null && foundShipComponent.IsOwner && foundShipComponent != m_SelectedShipComponent)
                {
                    //Old hover component
                    m_HoverShipComponent?.SetHover(false);

                    //New hover component
                    foundShipComponent.SetHover(true);
                    m_HoverShipComponent = foundShipComponent;

                    isHoveringShipComponent = true;

                    foundComponent = true;
                    break;
                }
            }

            // When nothing qualifies, the previous hover is unhighlighted and forgotten.
            if (foundComponent == false && m_HoverShipComponent != null)
            {
                m_HoverShipComponent.SetHover(false);
                m_HoverShipComponent = null;

                isHoveringShipComponent = false;
            }
        }
    }

    /// <summary>
    /// Acts as a toggle: with x selected, clicking x again gives none, while clicking y switches to
    /// y and lights its button.
    /// </summary>
    public void SelectSelectionnableCoordinate(int type)
    {
        UnselectAllSelectionnableCoordinateButtons();
        if (type != (int)m_SelectedCoordinate)
        {
            m_SelectedCoordinate = (ShipCoordinateType)type;

            if (type != (int)ShipCoordinateType.none)
            {
                SetSelectionnableCoordinateButton(type, true);
                SetSliderMinMaxValues();
                UpdateValuesVisual();
            }
        }
        else
        {
            m_SelectedCoordinate = ShipCoordinateType.none; 
        }
    }

    /// <summary>
    /// Bounds are in steps; with MaxSizeSquare 10 and a position step of 0.5 the slider runs from
    /// -10 to 10, meaning -5 to 5 units, and a rotation step of 5 gives 0 to 71, meaning 0 to 355
    /// degrees.
    /// </summary>
    private void SetSliderMinMaxValues()
    {
        sliderTransformationValue.wholeNumbers = true;
        
        // Setting min or max can clamp the current value and fire the slider callback, which this
        // flag makes a no-op.
        ignoresUpdateMinmaxSlider = true;
        if (ShipCoordinateType.x <= m_SelectedCoordinate && m_SelectedCoordinate <= ShipCoordinateType.z)
        {
            sliderTransformationValue.minValue = -MaxSizeSquare / (2 * timeToAddPosition);
            sliderTransformationValue.maxValue = MaxSizeSquare / (2 * timeToAddPosition);
        }
        else if (ShipCoordinateType.alpha <= m_SelectedCoordinate)
        {
            sliderTransformationValue.minValue = 0;
            sliderTransformationValue.maxValue = 355/timeToAddRotation;
        }
        ignoresUpdateMinmaxSlider = false;
    }

    private void UpdateValuesVisual()
    {
        // Requires a selected component even when the coordinate is none, since all five
        // coordinate texts are rewritten.
        float value = m_SelectedCoordinate switch
        {
            ShipCoordinateType.x => m_SelectedShipComponent.XPosition,
            ShipCoordinateType.y => m_SelectedShipComponent.YPosition,
            ShipCoordinateType.z => m_SelectedShipComponent.ZPosition,
            ShipCoordinateType.alpha => m_SelectedShipComponent.AlphaRotation,
            ShipCoordinateType.beta => m_SelectedShipComponent.BetaRotation,
            _ => 0.0f,
        };

        // Turns the stored value into slider steps: x of 2.5 with a step of 0.5 gives 5, and alpha
        // of 90 with a step of 5 gives 18.
        float converted = value / ((ShipCoordinateType.alpha <= m_SelectedCoordinate)?timeToAddRotation:timeToAddPosition);

        // Without-notify setters keep this refresh from calling UpdateCoordinatesFromSlider or the
        // input-field handler back.
        sliderTransformationValue.SetValueWithoutNotify(converted);

        // Shows at most one decimal, so 3 shows as "3" and 2.5 as "2.5".
        inputFieldTransformationValue.SetTextWithoutNotify(value.ToString("0.#"));

        componentCoordinateX.text = m_SelectedShipComponent.XPosition.ToString("0.#");
        componentCoordinateY.text = m_SelectedShipComponent.YPosition.ToString("0.#");
        componentCoordinateZ.text = m_SelectedShipComponent.ZPosition.ToString("0.#");
        componentCoordinateA.text = m_SelectedShipComponent.AlphaRotation.ToString("0.#");
        componentCoordinateB.text = m_SelectedShipComponent.BetaRotation.ToString("0.#");
    }

    /// <summary>
    /// Values 1 to 5 are the five coordinate buttons; none has no button.
    /// </summary>
    private void UnselectAllSelectionnableCoordinateButtons() 
    {
        for (int i = 1; i < 6; ++i)
        {
            SetSelectionnableCoordinateButton(i, false);
        }
    }

    private void SetSelectionnableCoordinateButton(int shipCoordinate, bool isSelected)
    {
        componentSelectionnableCoordinateImages[shipCoordinate - 1].color = isSelected ? selectedColorButton : notSelectedColorButton;
    }

    /// <summary>
    /// The slider value is a step count: 6 with a position step of 0.5 stores 3 on the chosen axis.
    /// </summary>
    public void UpdateCoordinatesFromSlider(float value)
    {
        if (ignoresUpdateMinmaxSlider) return;

            switch (m_SelectedCoordinate)
            {
                case ShipCoordinateType.x:
                    m_SelectedShipComponent.XPosition = value * timeToAddPosition;
                    break;

                case ShipCoordinateType.y:
                    m_SelectedShipComponent.YPosition = value * timeToAddPosition;
                    break;

                case ShipCoordinateType.z:
                    m_SelectedShipComponent.ZPosition = value * timeToAddPosition;
                    break;

                case ShipCoordinateType.alpha:
                    m_SelectedShipComponent.AlphaRotation = value *timeToAddRotation;
                    break;

                case ShipCoordinateType.beta:
                    m_SelectedShipComponent.BetaRotation = value * timeToAddRotation;
                    break;
            }
        UpdateValuesVisual();
    }

    /// <summary>
    /// Unparseable text is ignored; parsing follows the current culture's number format.
    /// </summary>
    public void UpdateCoordinatesFromInputField(string value)
    {
        if (!float.TryParse(value, out float floatValue))
            return;

        // Display is not refreshed here; OnEndInputFieldEdit does that once editing ends.
        switch (m_SelectedCoordinate)
            {
                case ShipCoordinateType.x:
                    // Positions outside the range are dropped, others snap to the nearest step:
                    // 1.3 with a step of 0.5 gives Round(2.6) = 3, so 1.5 is stored.
                    if (-MaxSizeSquare <= floatValue && floatValue <= MaxSizeSquare)
                        m_SelectedShipComponent.XPosition = Mathf.Round(floatValue*1/timeToAddPosition)*timeToAddPosition;
                    break;

                case ShipCoordinateType.y:
                    if (-MaxSizeSquare <= floatValue && floatValue <= MaxSizeSquare)
                        m_SelectedShipComponent.YPosition = Mathf.Round(floatValue * 1 / timeToAddPosition) * timeToAddPosition;
                    break;

                case ShipCoordinateType.z:
                    if (-MaxSizeSquare <= floatValue && floatValue <= MaxSizeSquare)
                        m_SelectedShipComponent.ZPosition = Mathf.Round(floatValue*1 / timeToAddPosition) * timeToAddPosition;
                    break;

                case ShipCoordinateType.alpha:
                    // Rotations are only rounded to whole degrees, with no range check here.
                    m_SelectedShipComponent.AlphaRotation = Mathf.RoundToInt(floatValue);
                    break;

                case ShipCoordinateType.beta:
                    m_SelectedShipComponent.BetaRotation = Mathf.RoundToInt(floatValue);
                    break;
            }
    }

    /// <summary>
    /// Applies the component's own restrictions before redisplay, so the field ends showing the
    /// value actually stored.
    /// </summary>
    public void OnEndInputFieldEdit()
    {
        m_SelectedShipComponent.SetTransformRestrictions();
        UpdateValuesVisual();
    }

    // --- Key binding ---
    #region Key binding methods
    public void WaitForAssignedKey()
    {
        // Without a selection there is nothing to bind; otherwise the flag freezes hover, clicks
        // and key edits until the panel closes.
        if (m_SelectedShipComponent == null) return;

        isWaitingForAssignedKey = true;
        StartCoroutine(WaitForAssignedKey_Coroutine());
    }

    // Wait for user input, without blocking Update()
    private IEnumerator WaitForAssignedKey_Coroutine()
    {
        // Shows the waiting view, then polls every frame until any key goes down; Escape cancels,
        // any other key moves to the confirmation view and is kept in tempKeyCode while the
        // waiting flag stays raised.
        OpenAssignedKeyInnerPanel(0);
        OpenAssignedKeyPanel(true);

        KeyCode keyCode;
        // The frame yields after each poll, so a detected key is handled on the following frame.
        do
        {
            keyCode = AnyAllowedKeyCodePressed();
            yield return null;
        }
        while (keyCode == KeyCode.None);

        if (keyCode == KeyCode.Escape)
        {
            CloseAssignedKeyPanel(true);
        }
        else
        {
            OpenAssignedKeyInnerPanel(1);
            assignedKeyOnWaitingForInput.text = KeyCodeToName(keyCode);
            tempKeyCode = keyCode;
        }
    }

    // Apply assigned key
    public void ValidateTempKeyCode()
    {
        // Requires a selected component; closing the panel also clears the waiting flag.
        m_SelectedShipComponent.SetAssignedKey(tempKeyCode);
        CloseAssignedKeyPanel(true);
        UpdateCurrentAssignedKey();
    }

    // Abort key modification
    public void DenyTempKeyCode()
    {
        // Clears the pending key, leaving the component's current binding untouched.
        tempKeyCode = KeyCode.None;
        CloseAssignedKeyPanel(true);
        UpdateCurrentAssignedKey();
    }

    private void UpdateCurrentAssignedKey()
    {
        if (m_SelectedShipComponent != null)
        {
            bool isBody = m_SelectedShipComponent.IsBody;
            // Body components get no button and a greyed label instead of a key name.
            setAssignedKeyButton.SetActive(!isBody);
            componentAssignedKey.text = isBody ? "<color=grey><i>Non définissable</i></color>" : KeyCodeToName(m_SelectedShipComponent.AssignedKey);
        }
    }

    /// <summary>
    /// Hides every inner view, then shows only the requested one.
    /// </summary>
    private void OpenAssignedKeyInnerPanel(int index)
    {
        foreach (GameObject panel in keyBindingInnerPanel)
        {
            panel.SetActive(false);
        }
        keyBindingInnerPanel[index].SetActive(true);
    }

    /// <summary>
    /// Any running fade is stopped first so two fades never fight over alpha.
    /// </summary>
    public void OpenAssignedKeyPanel(bool animate)
    {
        if (coroutineAnimateAssignedKeyPanel != null)
        {
            StopCoroutine(coroutineAnimateAssignedKeyPanel);
        }

        if (animate)
        {
            coroutineAnimateAssignedKeyPanel = StartCoroutine(AnimateAssignedKeyPanel_Coroutine(true));
        }
        else
        {
            keyBindingCanvasGroup.gameObject.SetActive(true);
            keyBindingCanvasGroup.alpha = 1;
        }
    }

    public void CloseAssignedKeyPanel(bool animate)
    {
        // The waiting flag drops at once, even when the fade-out is still running, so editing
        // resumes immediately.
        isWaitingForAssignedKey = false;

        if (coroutineAnimateAssignedKeyPanel != null)
        {
            StopCoroutine(coroutineAnimateAssignedKeyPanel);
        }

        if (animate)
        {
            coroutineAnimateAssignedKeyPanel = StartCoroutine(AnimateAssignedKeyPanel_Coroutine(false));
        }
        else
        {
            keyBindingCanvasGroup.gameObject.SetActive(false);
            keyBindingCanvasGroup.alpha = 0;
        }
    }

    /// <summary>
    /// The object is activated first so a fade-in can be seen, and is deactivated at the end only
    /// when fading out.
    /// </summary>
    private IEnumerator AnimateAssignedKeyPanel_Coroutine(bool isOpening)
    {
        keyBindingCanvasGroup.gameObject.SetActive(true);
        float start = keyBindingCanvasGroup.alpha;
        float end = isOpening ? 1 : 0;
        float speed = 0.15f;

        // Duration scales with the distance left: a full fade takes 0.15 s, and opening from alpha
        // 0.4 takes 0.15 × 0.6 = 0.09 s.
        float timeRemaining = speed * (isOpening ? 1 - start : start);
        while (timeRemaining > 0)
        {
            timeRemaining -= Time.deltaTime;
            // At the first frame this reproduces the starting alpha, and it reaches end as
            // timeRemaining hits 0, so interrupted fades continue without a jump.
            keyBindingCanvasGroup.alpha = Mathf.Lerp(end, 1 - end, timeRemaining / speed);
            yield return null;
        }

        keyBindingCanvasGroup.alpha = end;
        keyBindingCanvasGroup.gameObject.SetActive(end != 0);
    }
    #endregion

    //Mirror one component
    public void MirrorCoordinate(int value)
    {
        // Values 1 to 5 follow the coordinate buttons: positions are negated, rotations get 180
        // degrees added, so alpha 30 becomes 210.
        switch (value)
        {
            case 1:
                m_SelectedShipComponent.XPosition *= -1f;
                break;
            case 2:
                m_SelectedShipComponent.YPosition *= -1f;
                break;
            case 3:
                m_SelectedShipComponent.ZPosition *= -1f;
                break;
            case 4:
                m_SelectedShipComponent.AlphaRotation += 180f;
                break;
            case 5:
                m_SelectedShipComponent.BetaRotation += 180f;
                break;
            default:
                break;
        }
        UpdateValuesVisual();
    }

    /// <summary>
    /// The information panel keeps showing the deleted part's data, since SelectedInfoShipComponent
    /// is not cleared here.
    /// </summary>
    public void DeleteSelectedComponent()
    {
        if (m_SelectedShipComponent != null)
            m_SelectedShipComponent.SetSelection(false);

        // Destroy is deferred by Unity to the end of the frame, but the reference is cleared right
        // away.
        Destroy(m_SelectedShipComponent.gameObject);
        m_SelectedShipComponent = null;
    }

    // --- Edit using UI Buttons ---
    private void AddCoordinatesToCurrentComponent(float position = 0.0f)
    {
        // position is the signed step count; with a step of 0.5 and -1, the component is
        // translated by -0.5 on the chosen axis.
        switch (m_SelectedCoordinate)
        {
            case ShipCoordinateType.x:
                float valueX = timeToAddPosition * position;
                m_SelectedShipComponent.TranslateComponent(valueX, 0, 0);
                break;

            case ShipCoordinateType.y:
                float valueY = timeToAddPosition * position;
                m_SelectedShipComponent.TranslateComponent(0, valueY, 0);
                break;

            case ShipCoordinateType.z:
                float valueZ = timeToAddPosition * position;
                m_SelectedShipComponent.TranslateComponent(0, 0, valueZ);
                break;

            case ShipCoordinateType.alpha:
                float valueAlpha = timeToAddRotation * position;
                // Alpha is applied on the second rotation axis and beta on the third.
                m_SelectedShipComponent.RotateComponent(0, valueAlpha, 0);
                break;

            case ShipCoordinateType.beta:
                float valueBeta = timeToAddRotation * position;
                m_SelectedShipComponent.RotateComponent(0, 0, valueBeta);
                break;
        }
        UpdateValuesVisual();
    }

    // Return the first key pressed
    public KeyCode AnyAllowedKeyCodePressed()
    {
        // Performance: Prevent KeyCode enum loop on every frame
        if (!Input.anyKey) return KeyCode.None;

        // Returns the first KeyCode, in enum order, that went down this frame, mouse buttons
        // included; the anyKey check skips the enum scan on idle frames.
        foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyDown(keyCode))
            {
                return keyCode;
            }
        }
        return KeyCode.None;
    }

    /// <summary>
    /// Four values get fixed French labels; every other key uses its enum name passed through
    /// AddSpaceBeforeUppercase.
    /// </summary>
    public string KeyCodeToName(KeyCode keyCode)
    {
        string keyName;

        switch (keyCode)
        {
            case KeyCode.None:
                keyName = "Non attribuée"; break;
            case KeyCode.Return:
                keyName = "Entrée"; break;
            case KeyCode.Mouse0:
                keyName = "Clique gauche"; break;
            case KeyCode.Mouse1:
                keyName = "Clique droit"; break;
            default:
                keyName = AddSpaceBeforeUppercase(keyCode.ToString());
                break;
        }

        return keyName;
    }
    #endregion

    #region Shop methods
    /// <summary>
    /// Shows the "no result" text only when every container is hidden or none exists.
    /// </summary>
    private void UpdateShop()
    {
        bool noResultFound = true;

        foreach (ShopGuildContainer container in guildContainers)
        {
            // Switched on before the check and off only on false, so a container hidden by an
            // earlier filter comes back once it matches again.
            container.gameObject.SetActive(true);
            
            if (!container.UpdateVisuals())
            {
                container.gameObject.SetActive(false);
            }
            else noResultFound = false;
        }

        noResultFoundText.SetActive(noResultFound);

        RebuildContainers();
    }

    /// <summary>
    /// The new limit type is not used; the whole shop is regenerated.
    /// </summary>
    private void GenerateShopByInventoryLimit(InventoryLimitType type)
    {
        GenerateShop();
    }

    /// <summary>
    /// Requires the local ship, since its inventory supplies the stock amount of every item.
    /// </summary>
    private void GenerateShop()
    {
        var inventory = NetworkShip.Me.ClientShipInventory;

        guildContainers.Clear();
        containers.Clear();

        // Removes the previous guild headers and item containers before rebuilding.
        foreach (Transform child in shopPanel)
        {
            Destroy(child.gameObject);
        }

        foreach (KeyValuePair<Guild, List<ShipComponentBase>> pair in guildToListComponents)
        {
            Guild guild = pair.Key;
            List<ShipComponentBase> components = pair.Value;

            // Guilds with a null or empty component list get no header and no container.
            if (!(components == null || components.Count == 0))
            {
                    //CREATE SHOP GUILD CONTAINERS
                    GameObject guildGO = Instantiate(guildNamePrefab, shopPanel);

                    // Header and item container are siblings under shopPanel; the header's
                    // ShopGuildContainer is linked to its container.
                    GameObject container = Instantiate(containerPrefab, shopPanel);
                    containers.Add(container.GetComponent<RectTransform>());
                    ShopGuildContainer guildContainer = guildGO.GetComponent<ShopGuildContainer>();

                    guildContainer.SetGuildName(guild.guildName);
                    guildContainer.SetContainer(container);

                guildContainer.SetContainerActive(true);

                    //CREATE SHOP ITEMS

                    foreach (ShipComponentBase scb in components)
                    {
                    ItemShop item = Instantiate(itemPrefab, container.transform).GetComponent<ItemShop>();
                    // Each item shows the stock the inventory reports for that component's ID.
                    item.Init(scb, inventory.GetRealAmountOfComponent(scb.ComponentID));
                    guildContainer.ItemShopCollection.Add(item);
                    }

                    guildContainers.Add(guildContainer);
                    Canvas.ForceUpdateCanvases();
            }
        }
        
        // Layout is rebuilt, then the current search filters are applied to the freshly created
        // items.
        RebuildContainers();
        UpdateShop();
    }

    /// <summary>
    /// The outer panel is rebuilt first, then each guild's item container.
    /// </summary>
    private void RebuildContainers()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(shopPanel.GetComponent<RectTransform>());

        foreach (RectTransform container in containers)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(container);
        }
    }

    /// <summary>
    /// Requires a selected component, whose local position and rotation are reused.
    /// </summary>
    public void DuplicateShipComponentToClientShip()
    {
        CreateCurrentShipComponentToClient(m_SelectedShipComponent.transform.localPosition, m_SelectedShipComponent.transform.localRotation);
    }

    /// <summary>
    /// Places a new part at the origin with no rotation, only when an info component is chosen.
    /// </summary>
    public void AddShipComponentToClientShip()
    {
        if (m_SelectedInfoShipComponent)
            CreateCurrentShipComponentToClient(Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// The new part is looked up by the info component's ID and becomes the selection, so its
    /// values appear in the editor.
    /// </summary>
    private void CreateCurrentShipComponentToClient(Vector3 pos, Quaternion rot)
    {
        GameObject shipComponentObject = ShipLoader.Instance.GetComponentPartWithID(m_SelectedInfoShipComponent.ID);

        ShipComponentBase shipComponentBase = NetworkShip.Me.ClientShipArchitecture.AddShipComponent(shipComponentObject, pos, rot);
        SelectShipComponent(shipComponentBase);
    }

    public void SelectComponentInfo(ShipComponent shipComponent)
    {
        SelectedInfoShipComponent = shipComponent;
        UpdateInformation();
        // Panel 2 is not the transformation panel, so opening it also clears the scene selection
        // and coordinate.
        OpenPanel(2);
    }

    #endregion

    /// <summary>
    /// One list per guild in database order; every guild prefab must carry a ShipComponentBase.
    /// </summary>
    public Dictionary<Guild, List<ShipComponentBase>> GenerateShipComponentDictionary(DatabaseComponents database)
    {
        Dictionary<Guild, List<ShipComponentBase>> dict = new Dictionary<Guild, List<ShipComponentBase>>();

        foreach (Guild guild in database.databaseGuilds)
        {
            List<ShipComponentBase> components = new List<ShipComponentBase>();

            foreach (GameObject go in guild.guildComponents)
            {
                ShipComponentBase component = go.GetComponent<ShipComponentBase>();
                // Search metadata is prepared once here, on the database prefabs, so the shop
                // filters can use it.
                component.GenerateSearchableMetadata();
                components.Add(component);
            }

            // The indexer means a guild listed twice keeps only its last list.
            dict[guild] = components;
        }

        return dict;
    }

    /// <summary>
    /// Requires a non-null info component; builds rich text with name, type, mass, friction and
    /// thrust, then the description after a blank line.
    /// </summary>
    private void UpdateInformation()
    {
        imagePreview.sprite = m_SelectedInfoShipComponent.previewSprite;

        string textUI = string.Empty;
        textUI += "<b><u>Nom</u></b> : " + m_SelectedInfoShipComponent.Name + "\n";
        textUI += $"<b><u>Type de composant</u></b> : {m_SelectedInfoShipComponent.ComponentType}\n";
        textUI += $"<b><u>Masse</u></b> : {m_SelectedInfoShipComponent.Mass} kg\n";
        textUI += $"<b><u>Friction</u></b> : {m_SelectedInfoShipComponent.Friction} N\n";
        textUI += $"<b><u>Force</u></b> : {m_SelectedInfoShipComponent.Thrust} N\n";

        // The Quantum line is added only for components flagged as such.
        if (m_SelectedInfoShipComponent.Metadata.IsQuantum)
        {
            textUI += "<i>Ce composant est un Quantum</i>\n";
        }
        textUI += "\n";
        textUI += m_SelectedInfoShipComponent.Description;

        this.tmpInformations.text = textUI;
    }
    #endregion
}
