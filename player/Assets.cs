// The game's assets, built in code as the Unity project would have them on disk: the part database
// (guilds, part data, part prefabs), the ship (player) prefab, the UI prefabs the scripts
// instantiate, blank sprites and sounds. Prefabs are templates from EngineHost.CreatePrefab: their
// children are made with `new GameObject` and put under the template before they get components,
// so nothing in a template ever wakes up. EngineHost.Reset destroys them; Ensure builds them again.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Assets
    {
        public static DatabaseComponents Database;
        public static GameObject ShipPrefab, GuildPrefab, ContainerPrefab, ItemPrefab, LoadButtonPrefab, DebugGuildPrefab, DebugRowPrefab;
        public static Sprite TabIdle, TabHover, TabActive;

        // Builds the assets unless they are alive already (a destroyed template compares equal to null).
        public static void Ensure()
        {
            if (ShipPrefab == null)
            {
                Build();
            }
        }

        // Sets a field by name, private ones and those of base classes too: the scene's serialized fields.
        public static void Set(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // A new object under parent (a RectTransform one for UI); add its components afterwards.
        public static GameObject Child(string name, Transform parent, bool ui = false)
        {
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static TMP_Text Text(string name, Transform parent, string text)
        {
            TMP_Text label = Child(name, parent, true).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        static T Placeholder<T>(string name) where T : UnityEngine.Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        static void Build()
        {
            TabIdle = Placeholder<Sprite>("TabIdle");
            TabHover = Placeholder<Sprite>("TabHover");
            TabActive = Placeholder<Sprite>("TabActive");

            // Six parts in three guilds; ID 6 is the one every new ship's inventory holds (15 of them).
            GameObject hull = Part<BodyComponent>(1, "Coque légère", "Une coque simple et robuste.",
                ShipComponentType.Body, 100f, 4f, 0f, false, true);
            GameObject airbrakes = Part<AirbrakesComponent>(3, "Aérofrein", "Freine fort quand sa touche est tenue.",
                ShipComponentType.Airbrakes, 20f, 2f, 0f, false, false);
            GameObject ionic = Reactor(2, "Réacteur ionique", "Un réacteur puissant.", 50f, 1f, 4000f, false);
            GameObject training = Reactor(6, "Réacteur d'entraînement", "Un petit réacteur pour débuter.", 40f, 1f, 2500f, false);
            GameObject quantum = Reactor(4, "Propulseur quantique", "Pousse très fort et déforme l'espace.", 80f, 1f, 8000f, true);
            GameObject jellyFish = JellyFish();

            Database = ScriptableObject.CreateInstance<DatabaseComponents>();
            Database.name = "Database";
            Database.databaseID = 1;
            Database.databaseName = "Composants";
            Database.databaseGuilds = new List<Guild>
            {
                MakeGuild(1, "Chantiers Orion", hull, airbrakes),
                MakeGuild(2, "Propulsion Vega", ionic, training),
                MakeGuild(3, "Laboratoire Quantique", quantum, jellyFish),
            };

            BuildShip();
            BuildUiPrefabs();
        }

        static Guild MakeGuild(int id, string name, params GameObject[] parts)
        {
            Guild guild = ScriptableObject.CreateInstance<Guild>();
            guild.name = name;
            guild.guildID = id;
            guild.guildName = name;
            guild.guildComponents = new List<GameObject>(parts);
            return guild;
        }

        // A part prefab: its data asset, a collider and a renderer (so the mouse ray can hover it), its
        // tooltip, its sound.
        static GameObject Part<T>(int id, string name, string description, ShipComponentType type,
            float mass, float friction, float thrust, bool quantum, bool normA) where T : ShipComponentBase
        {
            ShipComponent data = ScriptableObject.CreateInstance<ShipComponent>();
            data.name = name;
            data.ID = id;
            data.Name = name;
            data.Description = description;
            data.ComponentType = type;
            data.Mass = mass;
            data.Friction = friction;
            data.Thrust = thrust;
            data.Friction2AngularFrictionCoef = 0.5f;
            data.Thrust2AngularThrustCoef = 0.1f;
            data.Metadata = new ShipComponentMetadata { IsQuantum = quantum, NormA = normA, NormB = !normA };
            data.previewSprite = Placeholder<Sprite>(name);

            GameObject part = EngineHost.CreatePrefab(typeof(T).Name.Replace("Component", "") + id);
            part.AddComponent<BoxCollider>();
            part.AddComponent<MeshRenderer>();
            Set(part.AddComponent<Tooltipable>(), "info", name);
            T component = part.AddComponent<T>();
            Set(component, "m_ShipComponentData", data);
            Set(component, "m_DefaultComponentSound", Placeholder<AudioClip>(name));
            return part;
        }

        static GameObject Reactor(int id, string name, string description, float mass, float friction,
            float thrust, bool quantum)
        {
            GameObject part = Part<ReactorComponent>(id, name, description, ShipComponentType.Reactor,
                mass, friction, thrust, quantum, !quantum);
            ReactorComponent reactor = part.GetComponent<ReactorComponent>();
            GameObject trail = Child("Trail", part.transform);
            trail.transform.localPosition = new Vector3(-1f, 0f, 0f);
            trail.AddComponent<ParticleSystem>();
            Set(reactor, "TrailObject", trail);
            Set(reactor, "InactiveReactorVolume", 0.1f);
            Set(reactor, "ActiveReactorVolume", 0.6f);
            Set(reactor, "AudioTransitionDuration", 5f);
            return part;
        }

        static GameObject JellyFish()
        {
            GameObject part = Part<JellyFishComponent>(5, "Méduse", "Ses anneaux tournent plus vite en mode quantique.",
                ShipComponentType.Miscellaneous, 30f, 3f, 0f, false, false);
            var rings = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                GameObject ring = Child("Ring" + i, part.transform);
                ring.transform.localPosition = new Vector3(0f, -0.5f * i, 0f);
                ring.AddComponent<MeshRenderer>();
                rings.Add(ring.transform);
            }
            JellyFishComponent jellyFish = part.GetComponent<JellyFishComponent>();
            Set(jellyFish, "rings", rings);
            Set(jellyFish, "rotationVector", new Vector3(0f, 1f, 0f));
            Set(jellyFish, "Speed", 90f);
            Set(jellyFish, "SpeedMultiplicator", 4f);
            Set(jellyFish, "SpeedTransition", 2f);
            return part;
        }

        // The player prefab: physics, network, parts holder, inventory, and name labels facing the camera.
        static void BuildShip()
        {
            ShipPrefab = EngineHost.CreatePrefab("Ship");
            ShipPrefab.tag = "Player";
            ShipPrefab.AddComponent<Rigidbody>();
            ShipPrefab.AddComponent<NetworkShip>();
            ShipPrefab.AddComponent<ShipMovement>();
            ShipArchitecture architecture = ShipPrefab.AddComponent<ShipArchitecture>();
            ShipPrefab.AddComponent<ShipInventory>();
            ShipUI ui = ShipPrefab.AddComponent<ShipUI>();
            ShipPrefab.AddComponent<VisibleAxes>();
            ObjectRotation rotation = ShipPrefab.AddComponent<ObjectRotation>();

            Set(architecture, "componentsTransform", Child("Components", ShipPrefab.transform).transform);
            GameObject labels = Child("Labels", ShipPrefab.transform);
            labels.transform.localPosition = new Vector3(0f, 3f, 0f);
            labels.AddComponent<LookAtCamera>();
            ui.usernameText = Text("UsernameText", labels.transform, "");
            ui.shipNameText = Text("ShipNameText", labels.transform, "");
            ui.shipNameText.transform.localPosition = new Vector3(0f, -0.6f, 0f);

            // A small beacon on top of the ship that spins.
            GameObject beacon = Child("Beacon", ShipPrefab.transform);
            beacon.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            beacon.AddComponent<MeshRenderer>();
            rotation.rotation = new Vector3(0f, 90f, 0f);
            rotation.objectToAffect = new List<Transform> { beacon.transform };
        }

        static void BuildUiPrefabs()
        {
            // ShipCreator's shop: a guild title, a container of items, an item.
            GuildPrefab = EngineHost.CreatePrefab("GuildName");
            ShopGuildContainer guild = GuildPrefab.AddComponent<ShopGuildContainer>();
            Set(guild, "m_GuildName", Text("GuildNameText", GuildPrefab.transform, ""));

            ContainerPrefab = EngineHost.CreatePrefab("ItemContainer");

            ItemPrefab = EngineHost.CreatePrefab("ItemShop");
            ItemPrefab.AddComponent<Image>();
            ItemPrefab.AddComponent<Button>();
            ItemPrefab.AddComponent<Tooltipable>();
            ItemShop item = ItemPrefab.AddComponent<ItemShop>();
            Image icon = Child("ItemImage", ItemPrefab.transform, true).AddComponent<Image>();
            GameObject amountPanel = Child("AmountPanel", ItemPrefab.transform, true);
            amountPanel.AddComponent<Image>();
            Set(item, "m_ItemImage", icon);
            Set(item, "m_AmountPanel", amountPanel);
            Set(item, "m_AmountText", Text("AmountText", amountPanel.transform, "0"));

            // ShipLoader's button for a saved ship; the click goes to this button's own LoaderButton.
            LoadButtonPrefab = EngineHost.CreatePrefab("LoadButton");
            LoadButtonPrefab.AddComponent<Image>();
            Button button = LoadButtonPrefab.AddComponent<Button>();
            LoaderButton loader = LoadButtonPrefab.AddComponent<LoaderButton>();
            button.onClick.AddListener(loader.LoadShip);
            Text("LoadButtonText", LoadButtonPrefab.transform, "");

            // ShipCreatorDEBUG's guild title and row of three cells, each a button with an icon.
            DebugGuildPrefab = EngineHost.CreatePrefab("DebugGuildName");
            Text("DebugGuildText", DebugGuildPrefab.transform, "");
            DebugRowPrefab = EngineHost.CreatePrefab("DebugRow");
            for (int i = 0; i < 3; i++)
            {
                GameObject cell = Child("Cell" + i, DebugRowPrefab.transform, true);
                cell.AddComponent<Image>();
                cell.AddComponent<Button>();
                Child("Icon", cell.transform, true).AddComponent<Image>();
            }
        }
    }
}
