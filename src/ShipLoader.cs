/*
 * Keeps the catalogue of ship component prefabs and saves and loads ship layouts as files. On
 * Start it flattens every guild's prefabs into one list sorted by component ID and generates their
 * search metadata. It then hands that list to the shop search system and, in the scene named
 * SampleScene, lists the saved ships as load buttons. A save serializes the client's NetworkShip,
 * which SetClientShip must provide first. A load reads a file back into component records, and
 * CreateShip passes those records to that ship's architecture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipLoader : MonoBehaviour
{
    [SerializeField] private bool m_SortInEditor = false;

    [Header("Ship transform")]

    private NetworkShip m_NetworkShip;

    [SerializeField] private Transform loadPanel;
    [SerializeField] private GameObject loadButtonPrefab;

    [Header("Database")]
    public DatabaseComponents databaseComponents;
    private List<GameObject> shipGameObject;
    private List<ShipComponentBase> shipComponentBases;

    /// <summary>
    /// Set in Awake, so Instance can be used from Start onward and points at the loader that awoke
    /// last.
    /// </summary>
    private static ShipLoader instance;

    public List<ShipComponentBase> AllComponents()
    {
        return shipComponentBases;
    }

    public static ShipLoader Instance => instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// When the inspector flag is ticked, any inspector change re-sorts the parts and regenerates
    /// their search metadata in the editor.
    /// </summary>
    void OnValidate()
    {
        if (m_SortInEditor)
        {
            SortShipComponentParts();
        }
    }

    void Start()
    {
        // Must run before Init so the search system receives the sorted list with its metadata
        // filled in.
        SortShipComponentParts();
        ShopSearchSystem.Instance.Init(shipComponentBases);
        if (SceneManager.GetActiveScene().name == "SampleScene") LoadButtons();
    }

    private void LoadButtons()
    {
        foreach (Transform child in loadPanel)
        {
            Destroy(child.gameObject);
        }

        // CreateDirectory does nothing when the folder exists, so on a first run this just makes
        // sure there is a folder to list.
        Directory.CreateDirectory(ShipSerializer.SavePath);
        var directoryElements = Directory.GetFiles(ShipSerializer.SavePath).ToList();
        //Il faut récupérer seulement les fichiers d'extensions correctes
        var jsonFilesElements = directoryElements.FindAll(s => s.EndsWith(ShipSerializer.Extension));

        foreach (var elem in jsonFilesElements)
        {
            var modifiedName = Path.GetFileNameWithoutExtension(elem);

            // Adds one button per save file, labelled with the file name without its directory or
            // extension.
            var button = Instantiate(loadButtonPrefab, loadPanel)
                .GetComponent<LoaderButton>();
            button.SetName(modifiedName);
        }
    }

    private void SortShipComponentParts()
    {
        Debug.Log("Sorting ship component parts.");
        shipGameObject = new List<GameObject>();

        foreach (var guild in databaseComponents.databaseGuilds)
        {
            foreach (var component in guild.guildComponents)
            {
                shipGameObject.Add(component);
            }
        }

        // Sorts by ComponentID in ascending order, and OrderBy keeps database order among equal
        // IDs. Every prefab must carry a ShipComponentBase for this lookup.
        shipGameObject = shipGameObject.OrderBy(c => GetIDFromGO(c)).ToList();

        shipComponentBases = shipGameObject.Select(s => s.GetComponent<ShipComponentBase>()).ToList();
        shipComponentBases.ForEach(e => e.GenerateSearchableMetadata());
    }

    private int GetIDFromGO(GameObject go)
    {
        return go.GetComponent<ShipComponentBase>().ComponentID;
    }

    public GameObject GetComponentPartWithID(int id)
    {
        // Searches the list in order and returns null when no prefab has the ID.
        return shipGameObject.FirstOrDefault(c => c.GetComponent<ShipComponentBase>().ComponentID == id);
    }

    public List<ShipComponentObjectSerializable> LoadShip(string shipName)
    {
        // Returns null when either the save folder or the named file is missing; a missing folder
        // is created for later saves.
        if(Directory.Exists(ShipSerializer.SavePath))
        {
            string specifiedPath = ShipSerializer.SavePath + shipName + ShipSerializer.Extension;

            if (File.Exists(specifiedPath))
            {
                string data = File.ReadAllText(specifiedPath);
                return ShipSerializer.DeserializeShip(data);
            }

            Debug.LogWarning("Le vaisseau est introuvable : " + specifiedPath + ".");
            return null;
        }

        Debug.LogWarning("Le chemin spécifique est introuvable : " + ShipSerializer.SavePath + ". Ce dossier sera automatiquement crée.");

        Directory.CreateDirectory(ShipSerializer.SavePath);
        return null;
    }

    public void SaveCurrentShip()
    {
        // Finds the ship by its Player tag and saves it only when it carries a ShipMovement.
        GameObject ship = GameObject.FindWithTag("Player");

        if (ship)
        {
            //use temporairement pour savoir si on est le propriétaire
            if (ship.GetComponent<ShipMovement>())
            {
                string data = m_NetworkShip.ToSerialized();

                if(Directory.Exists(ShipSerializer.SavePath))
                {
                    // Every save goes to the same fixed file name, so a new save replaces the last
                    // one; the buttons are then rebuilt.
                    File.WriteAllText(ShipSerializer.SavePath + "Chibre" + ShipSerializer.Extension, data);
                    LoadButtons();
                    return;
                }

                Directory.CreateDirectory(ShipSerializer.SavePath);
                // Runs again once the folder exists, so the second call takes the write branch.
                SaveCurrentShip();
                return;
            }

            Debug.LogWarning("[WARNING] Un vaisseau actif a été trouvé, mais aucun ShipMovement n'a été trouvé.");
            return;
        }
 
        
        Debug.LogWarning("[WARNING] Impossible de trouver de vaisseau actif.");
    }

    public void CreateShip(List<ShipComponentObjectSerializable> datas)
    {
        m_NetworkShip.ClientShipArchitecture.CreateShip(datas);
    }

    public void SetClientShip(NetworkShip ship)
    {
        m_NetworkShip = ship;
    }

    /// <summary>
    /// Asks every connected NetworkShip to refresh itself on the server for the given client IDs;
    /// with no arguments, the array is empty.
    /// </summary>
    public void LoadEveryoneTo(params ulong[] targets)
    {
        foreach (var ship in NetworkConnections.NetworkShipClients)
        {
            ship.ServerSideRefreshShip(targets);
        }
    }
}
