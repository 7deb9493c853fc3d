// The game's scenes, built in code as the editor would have saved them: 0 "Loading", 1 "SampleScene"
// and 2 "PhotoShoot". Objects wake up in creation order once a builder returns, so objects whose
// Awake sets a singleton that others read come first.
using System.Collections.Generic;
using System.IO;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Player.Assets;

namespace Player
{
    /// <summary>
    /// Builds each registered scene's objects in code and ties their serialized fields together.
    /// Each public builder first calls Ensure so the templates in Assets exist, also after
    /// EngineHost.Reset. Fields are filled through Assets.Set by their string names, so a renamed
    /// field in a component throws MissingFieldException here. SampleScene passes one
    /// NetworkConnections, ShipLoader, camera and ShipCreator through its helpers so that the menu,
    /// HUD and creator call into the same instances. The lists given to NetworkConnections decide
    /// which UI roots belong to the connected or not-connected state.
    /// </summary>
    public static class Scenes
    {
        // Boot scene: GameInitialization shows its steps in the loading text, then opens scene 1.
        public static void Loading()
        {
            Ensure();
            Transform canvas = MakeCanvas();
            GameObject init = new GameObject("GameInitialization");
            // LoadingText is assigned while the scene is still being built, before
            // GameInitialization wakes up and writes its steps there.
            init.AddComponent<GameInitialization>().LoadingText = Text("LoadingText", canvas, "");
        }

        // Preview photo shoot: one PNG of each part in a folder of the player's data.
        public static void PhotoShoot()
        {
            Ensure();
            // Under persistentDataPath; CreateDirectory does nothing if the folder is already
            // there.
            string folder = Path.Combine(Application.persistentDataPath, "PhotoShoot");
            Directory.CreateDirectory(folder);
            CameraRig();
            TestScript test = new GameObject("PhotoShoot").AddComponent<TestScript>();
            test.SavePath = folder;
            test.database = Database;
            test.PNGSize = 64;
        }

        // The main scene: network, camera rig, shop and loader, menus, HUD, ship creator, an obstacle.
        public static void SampleScene()
        {
            Ensure();
            // Created before every other object in the scene, so by the wake-in-creation-order
            // rule its Awake runs first.
            new GameObject("InputManager").AddComponent<InputManager>();

            Camera camera = CameraRig();
            ShopSearchSystem search = new GameObject("ShopSearchSystem").AddComponent<ShopSearchSystem>();
            ShipLoader loader = new GameObject("ShipLoader").AddComponent<ShipLoader>();
            // The loader shares the single Database that PhotoShoot and the debug shop also use.
            loader.databaseComponents = Database;

            GameObject network = new GameObject("NetworkManager");
            NetworkManager manager = network.AddComponent<NetworkManager>();
            // The transport sits on the same object as the manager. Every spawned player is an
            // instance of the ShipPrefab template from Assets.
            manager.NetworkConfig.NetworkTransport = network.AddComponent<UnityTransport>();
            manager.NetworkConfig.PlayerPrefab = ShipPrefab;
            NetworkConnections connections = network.AddComponent<NetworkConnections>();
            connections.environmentName = "production";

            Server server = new GameObject("Server").AddComponent<Server>();
            // The field gets whatever AddressEchoServer.Start returns, before Server wakes up.
            Set(server, "m_PublicAddressUrl", AddressEcho.AddressEchoServer.Start());

            Transform canvas = MakeCanvas();
            GameObject menu = MainMenu(canvas, connections);
            GameObject hud = Hud(canvas, connections, loader);
            GameObject creator = Creator(canvas, camera, search);
            // The menu belongs to the not-connected list; the HUD and the creator belong to the
            // connected list.
            Set(connections, "m_UIElementsOnNotConnected", new List<GameObject> { menu });
            Set(connections, "m_UIElementsOnConnected", new List<GameObject> { hud, creator });

            TMP_Text coordinates = Text("CoordinatesText", canvas, "");
            // The Coordinates component sits on the very text object it writes into.
            Set(coordinates.gameObject.AddComponent<Coordinates>(), "coordinatesText", coordinates);
            BuildTooltip(canvas);

            // A wall on the "Solid Impact" layer, on the way of a ship flying along +X from the spawn.
            GameObject wall = new GameObject("Wall");
            // Index 6 must stay the same as the layer that Game.Setup names with SetLayerName.
            wall.layer = 6;
            wall.transform.position = new Vector3(30f, 20f, 0f);
            // With BoxCollider's default unit size, the wall spans x 29 to 31, y 0 to 40 and z -20
            // to 20 in world space.
            wall.transform.localScale = new Vector3(2f, 40f, 40f);
            wall.AddComponent<BoxCollider>();
            // ColliderAuthor's m_Author points at the wall's own transform.
            Set(wall.AddComponent<ColliderAuthor>(), "m_Author", wall.transform);
        }

        static Transform MakeCanvas()
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            // The root canvas is sized 1920 by 1080. The Tooltip later reads this RectTransform as
            // its canvasPanel.
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            return canvas.transform;
        }

        // The camera rig follows the player's ship; the camera sits behind it.
        static Camera CameraRig()
        {
            GameObject rig = new GameObject("CameraRig");
            MouseControlledRotation rotation = rig.AddComponent<MouseControlledRotation>();
            GameObject main = Child("Main Camera", rig.transform);
            main.tag = "MainCamera";
            main.transform.localPosition = new Vector3(0f, 0f, -15f);
            Camera camera = main.AddComponent<Camera>();
            Set(rotation, "main", camera);
            Set(rotation, "minimumMagnitudeToFOV", 13f);
            // The camera sits behind the rig (Awake puts it at z -15), so the zoom bounds are negative.
            Set(rotation, "cameraMinimumPoint", -30f);
            // The range -30 to -5 contains the starting distance of -15, so zoom can go either way
            // from the start.
            Set(rotation, "cameraMaximumPoint", -5f);
            return camera;
        }

        static GameObject Ui(string name, Transform parent)
        {
            return Child(name, parent, true);
        }

        // A text whose content comes from the "Main Menu" string table.
        static TMP_Text Label(string name, Transform parent, string key)
        {
            // The text first shows the raw key, for example "menu_title", and LocalizedText's
            // keyText gets the same key.
            TMP_Text text = Text(name, parent, key);
            Set(text.gameObject.AddComponent<LocalizedText>(), "keyText", key);
            return text;
        }

        static Button MakeButton(string name, Transform parent, string key, UnityAction onClick)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            // A null action leaves the button with no listener so the caller can wire it later, as
            // the copy button does. A null key creates no label, as with the coordinate and mirror
            // buttons.
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            if (key != null)
            {
                Label(name + "Label", go.transform, key);
            }
            return button;
        }

        static TMP_InputField Field(string name, Transform parent)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<TMP_InputField>();
        }

        // Shown while not connected: name, join code, and the buttons to host or join.
        static GameObject MainMenu(Transform canvas, NetworkConnections connections)
        {
            Transform menu = Ui("MainMenu", canvas).transform;
            Label("TitleText", menu, "menu_title");
            Label("UsernameLabel", menu, "menu_username");
            connections.usernameInputField = Field("UsernameField", menu);
            // The username is passed on when editing ends, not on each keystroke. No listener is
            // added to the code field.
            connections.usernameInputField.onEndEdit.AddListener(connections.UpdateNewUsername);
            Label("CodeLabel", menu, "menu_code");
            connections.codeInputField = Field("CodeField", menu);
            Button create = MakeButton("CreateButton", menu, "menu_create", connections.CreateRelay);
            Button join = MakeButton("JoinButton", menu, "menu_join", connections.JoinRelay);
            MenuEventSystemHandler handler = menu.gameObject.AddComponent<MenuEventSystemHandler>();
            // The selectables are listed create first, then join.
            Set(handler, "m_Selectables", new List<Selectable> { create, join });
            return menu.gameObject;
        }

        // Shown while connected: join code, respawn, and a tab group with the saved ships and help.
        static GameObject Hud(Transform canvas, NetworkConnections connections, ShipLoader loader)
        {
            Transform hud = Ui("HUD", canvas).transform;
            connections.codeText = Text("JoinCodeText", hud, "");
            // Built with no action, because CopyCode has to exist on the button before its method
            // can be the listener added below.
            Button copy = MakeButton("CopyCodeButton", hud, "hud_copy", null);
            CopyCode copyCode = copy.gameObject.AddComponent<CopyCode>();
            Set(copyCode, "m_Code", connections.codeText);
            copy.onClick.AddListener(copyCode.OnCopyCodePressed);

            GameObject respawn = Ui("RespawnButton", hud);
            respawn.AddComponent<Image>();
            Label("RespawnLabel", respawn.transform, "hud_respawn");
            GameObject hint = Label("RespawnHint", hud, "hint_respawn").gameObject;
            // The hint starts hidden; NavButton's hover and exit events show and hide it.
            hint.SetActive(false);
            NavButton nav = respawn.AddComponent<NavButton>();
            Set(nav, "m_OnMouseOver", Listen(() => hint.SetActive(true)));
            Set(nav, "m_OnMouseExit", Listen(() => hint.SetActive(false)));
            // The respawn object has no Button, so its click reaches AskTeleportSpawn only through
            // NavButton's m_OnMouseClick.
            Set(nav, "m_OnMouseClick", Listen(connections.AskTeleportSpawn));

            Transform ships = Ui("ShipsMenu", hud).transform;
            TabGroup group = ships.gameObject.AddComponent<TabGroup>();
            Set(group, "tabIdleSprite", TabIdle);
            Set(group, "tabHoverSprite", TabHover);
            Set(group, "tabActiveSprite", TabActive);
            Transform tabs = Ui("Tabs", ships).transform;
            Tab("ShipsTab", tabs, "tab_ships", group);
            Tab("HelpTab", tabs, "tab_help", group);
            Transform pages = Ui("Pages", ships).transform;
            Transform shipsPage = Ui("ShipsPage", pages).transform;
            MakeButton("SaveButton", shipsPage, "hud_save", loader.SaveCurrentShip);
            // Saved-ship buttons made from LoadButtonPrefab go under LoadList, below the save
            // button.
            Set(loader, "loadPanel", Ui("LoadList", shipsPage).transform);
            Set(loader, "loadButtonPrefab", LoadButtonPrefab);
            Transform helpPage = Ui("HelpPage", pages).transform;
            Label("HelpBuildText", helpPage, "help_build");
            Label("HelpFlyText", helpPage, "help_fly");
            // Only the help page starts hidden; pages is listed in the order the tabs are made,
            // ships first, then help.
            helpPage.gameObject.SetActive(false);
            Set(group, "pages", new List<GameObject> { shipsPage.gameObject, helpPage.gameObject });
            return hud.gameObject;
        }

        static UnityEvent Listen(UnityAction action)
        {
            // Wraps one action in a new UnityEvent, the type the NavButton fields hold.
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(action);
            return unityEvent;
        }

        static void Tab(string name, Transform parent, string key, TabGroup group)
        {
            GameObject tab = Ui(name, parent);
            // Each tab starts with the same idle sprite that the group holds as tabIdleSprite.
            tab.AddComponent<Image>().sprite = TabIdle;
            Set(tab.AddComponent<TabElementButton>(), "tabGroup", group);
            Label(name + "Label", tab.transform, key);
        }

        static void BuildTooltip(Transform canvas)
        {
            GameObject tip = Ui("Tooltip", canvas);
            Tooltip tooltip = tip.AddComponent<Tooltip>();
            GameObject panel = Ui("TooltipPanel", tip.transform);
            panel.AddComponent<Image>();
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 60f);
            Set(tooltip, "tooltipPanel", panel.GetComponent<RectTransform>());
            Set(tooltip, "canvasPanel", canvas.GetComponent<RectTransform>());
            // The cast holds because Assets.Text always adds a TextMeshProUGUI; the tooltipText
            // field takes that concrete type.
            Set(tooltip, "tooltipText", (TextMeshProUGUI)Text("TooltipText", panel.transform, ""));
            Set(tooltip, "layoutElement", panel.AddComponent<LayoutElement>());
            // The same width as the panel's 300 by 60 sizeDelta set above.
            Set(tooltip, "preferredWidthLimit", 300f);
            Set(tooltip, "tooltipPosOffset", new Vector3(16f, -16f, 0f));
        }

        // The creation-mode UI. ShipCreator sits on an object of NetworkConnections' "connected" list
        // and hides its panel (shipCreatorGameObject) whenever the ship is not in creation mode.
        static GameObject Creator(Transform canvas, Camera camera, ShopSearchSystem search)
        {
            GameObject root = Ui("ShipCreator", canvas);
            ShipCreator c = root.AddComponent<ShipCreator>();
            Transform panel = Ui("ShipCreatorPanel", root.transform).transform;
            Set(c, "mainCamera", camera);
            Set(c, "shipCreatorGameObject", panel.gameObject);
            Set(c, "shipCreatorCanvasGroup", panel.gameObject.AddComponent<CanvasGroup>());
            Set(c, "keyAdditive", KeyCode.KeypadPlus);
            Set(c, "keySubtractive", KeyCode.KeypadMinus);
            Set(c, "keyDelete", KeyCode.Delete);
            Set(c, "notSelectedColor", Color.white);
            Set(c, "hoverColor", Color.yellow);
            Set(c, "selectedColor", Color.green);
            Set(c, "selectedColorButton", new Color(0.3f, 0.7f, 1f, 1f));
            Set(c, "notSelectedColorButton", Color.white);
            Set(c, "timeToAddPosition", 0.5f);
            Set(c, "timeToAddRotation", 15f);
            Set(c, "AxesSensibility", 1f);
            c.MaxSizeSquare = 5f;

            Transform tabs = Ui("CreatorTabs", panel).transform;
            // Button indices 0, 1 and 2 match the panels list below: transform, shop, info.
            Set(c, "tabButtons", new List<Button>
            {
                MakeButton("TransformTab", tabs, "creator_transform", () => c.OpenPanel(0)),
                MakeButton("ShopTab", tabs, "creator_shop", () => c.OpenPanel(1)),
                MakeButton("InfoTab", tabs, "creator_info", () => c.OpenPanel(2)),
            });
            GameObject transformPanel = TransformPanel(panel, c);
            GameObject shop = Ui("ShopPanel", panel);
            GameObject info = Ui("InfoPanel", panel);
            Set(c, "panels", new List<GameObject> { transformPanel, shop, info });

            // Shop: search field, the content the shop is generated in, the "no result" text.
            Set(search, "m_SearchNameInputField", Field("SearchField", shop.transform));
            GameObject content = Ui("ShopContent", shop.transform);
            Set(c, "shopPanel", content.transform);
            Set(c, "guildNamePrefab", GuildPrefab);
            Set(c, "containerPrefab", ContainerPrefab);
            Set(c, "itemPrefab", ItemPrefab);
            GameObject noResult = Label("NoResultText", shop.transform, "creator_no_result").gameObject;
            noResult.SetActive(false);
            Set(c, "noResultFoundText", noResult);
            // The shop and info panels start hidden, so the transform panel is the one shown at
            // first.
            shop.SetActive(false);

            // Information on the part chosen in the shop, with the button that adds it to the ship.
            GameObject selected = Ui("InfoSelectedPanel", info.transform);
            Set(c, "tmpInformations", Text("InfoText", selected.transform, ""));
            Set(c, "imagePreview", Ui("PreviewImage", selected.transform).AddComponent<Image>());
            MakeButton("AddComponentButton", selected.transform, "creator_add", c.AddShipComponentToClientShip);
            Set(c, "componentInformationsSelectedPanel", selected);
            Set(c, "componentInformationsNotSelectedPanel", Label("InfoNotSelectedText", info.transform, "creator_no_info").gameObject);
            info.SetActive(false);

            // Key binding overlay: 0 waits for a key, 1 shows it with confirm / cancel.
            GameObject keyBinding = Ui("KeyBindingPanel", panel);
            Set(c, "keyBindingCanvasGroup", keyBinding.AddComponent<CanvasGroup>());
            GameObject wait = Label("KeyWaitText", keyBinding.transform, "creator_press_key").gameObject;
            GameObject confirm = Ui("KeyConfirmPanel", keyBinding.transform);
            Set(c, "assignedKeyOnWaitingForInput", Text("KeyWaitAssignedText", confirm.transform, ""));
            MakeButton("ValidateKeyButton", confirm.transform, "creator_validate", c.ValidateTempKeyCode);
            MakeButton("DenyKeyButton", confirm.transform, "creator_deny", c.DenyTempKeyCode);
            Set(c, "keyBindingInnerPanel", new List<GameObject> { wait, confirm });

            // ShipCreatorDEBUG's own shop of every part, in rows of three.
            GameObject debug = Ui("DebugShop", panel);
            // The debug shop is a child of the creator panel, so it is hidden along with that
            // panel.
            ShipCreatorDEBUG debugShop = debug.AddComponent<ShipCreatorDEBUG>();
            Set(debugShop, "shopPanel", Ui("DebugShopContent", debug.transform).transform);
            Set(debugShop, "guildNamePrefab", DebugGuildPrefab);
            Set(debugShop, "rowPrefab", DebugRowPrefab);
            Set(debugShop, "database", Database);
            return root;
        }

        // Transformation panel: coordinates X, Y, Z, alpha, beta (select, mirror), copy / paste,
        // value slider and field, assigned key, delete and duplicate.
        static GameObject TransformPanel(Transform panel, ShipCreator c)
        {
            GameObject transformPanel = Ui("TransformPanel", panel);
            GameObject selected = Ui("ComponentSelectedPanel", transformPanel.transform);
            Transform s = selected.transform;
            Set(c, "componentTransformSelectedPanel", selected);
            Set(c, "componentTransformNotSelectedPanel",
                Label("NoComponentSelectedText", transformPanel.transform, "creator_no_selection").gameObject);

            var images = new List<Image>();
            string[] axes = { "X", "Y", "Z", "A", "B" };
            for (int i = 0; i < axes.Length; i++)
            {
                // A copy is made on each pass so every lambda keeps its own value, X to 1 up to B
                // to 5. The for loop's single `i` would leave every button with the last value.
                int type = i + 1;
                Button select = MakeButton("CoordinateButton" + axes[i], s, null, () => c.SelectSelectionnableCoordinate(type));
                images.Add(select.GetComponent<Image>());
                // The names are put together as componentCoordinateX through componentCoordinateB,
                // so ShipCreator needs all five fields or Set throws.
                Set(c, "componentCoordinate" + axes[i], Text("Coordinate" + axes[i], select.transform, "0"));
                MakeButton("Mirror" + axes[i], s, null, () => c.MirrorCoordinate(type));
            }
            Set(c, "componentSelectionnableCoordinateImages", images);
            MakeButton("CopyButton", s, "creator_copy", c.CopyCoordinate);
            MakeButton("PasteButton", s, "creator_paste", c.PasteCoordinate);

            GameObject sliderPanel = Ui("SliderPanel", s);
            Set(c, "sliderPanelValue", sliderPanel);
            Slider slider = Ui("TransformSlider", sliderPanel.transform).AddComponent<Slider>();
            // The slider and the input field both feed the coordinates; the end-of-edit handler
            // ignores the text it is given.
            slider.onValueChanged.AddListener(c.UpdateCoordinatesFromSlider);
            Set(c, "sliderTransformationValue", slider);
            TMP_InputField field = Field("TransformField", sliderPanel.transform);
            field.onValueChanged.AddListener(c.UpdateCoordinatesFromInputField);
            field.onEndEdit.AddListener(text => c.OnEndInputFieldEdit());
            Set(c, "inputFieldTransformationValue", field);

            Label("AssignedKeyLabel", s, "creator_key");
            Set(c, "componentAssignedKey", Text("AssignedKeyText", s, ""));
            // This field stores the button's GameObject rather than the Button itself.
            Set(c, "setAssignedKeyButton", MakeButton("SetKeyButton", s, "creator_set_key", c.WaitForAssignedKey).gameObject);
            MakeButton("DeleteButton", s, "creator_delete", c.DeleteSelectedComponent);
            MakeButton("DuplicateButton", s, "creator_duplicate", c.DuplicateShipComponentToClientShip);
            return transformPanel;
        }
    }
}
