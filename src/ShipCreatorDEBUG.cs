/*
 * Builds the component shop panel in the UI. At start it groups each guild's component data from
 * the database into a dictionary. It then fills the panel with a guild name header and rows of up
 * to three buttons for each guild. Each button shows a component's preview sprite, and a click
 * passes that component to the ShipCreator singleton.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipCreatorDEBUG : MonoBehaviour
{
    [Header("Component Shop")]
    [SerializeField] private Transform shopPanel;
    [SerializeField] private GameObject guildNamePrefab;
    [SerializeField] private GameObject rowPrefab;
    [SerializeField] private DatabaseComponents database;

    /// <summary>
    /// Filled once in Start and read by GenerateShop. Guilds with an empty list stay as keys but
    /// get no entry in the shop.
    /// </summary>
    private Dictionary<Guild, List<ShipComponent>> guildToListComponents;

    void Start()
    {
        guildToListComponents = GenerateShipComponentDictionary(database);
        GenerateShop();
    }

    /// <summary>
    /// Nous devons ici créer le shop de component
    /// </summary>
    private void GenerateShop()
    {
        // Clears whatever the panel already holds, so a rebuild does not stack a second copy of
        // the shop.
        foreach (Transform child in shopPanel)
        {
            Destroy(child.gameObject);
        }

        foreach (var component in guildToListComponents)
        {
            Guild guild = component.Key;
            List<ShipComponent> list = component.Value;

            if (list == null || list.Count == 0) continue;

            Debug.Log($"List {guild.guildName} : {list}");

            var entry = Instantiate(guildNamePrefab, shopPanel).GetComponentInChildren<TMP_Text>();

            entry.text = guild.guildName;

            int length = list.Count;
            // Rows needed at three buttons each, rounded up: 7 components give ceil(7/3) = 3 rows,
            // and the last row holds only index 6.
            int line = Mathf.CeilToInt((float)length / 3);
            for (int j = 0; j < line; j++)
            {
                GameObject newRow = GameObject.Instantiate(rowPrefab, shopPanel);
                for (int k = 0; k < 3; k++)
                {
                    int index = j * 3 + k;
                    // Stops filling the last row once the list runs out; the unused cells stay as
                    // the row prefab has them.
                    if (index >= length) break;

                    // The row prefab needs at least three children, each with a Button, and each
                    // child's own first child needs an Image.
                    Transform columnRow = newRow.transform.GetChild(k);
                    Button buttonElem = columnRow.GetComponent<Button>();

                    list[index].ToString();
                    // Copied into a local inside the loop so each listener captures its own
                    // component.
                    ShipComponent sc = list[index];
                    buttonElem.onClick.AddListener(() => SelectComponentInfo(sc));
                    columnRow.GetChild(0).GetComponent<Image>().sprite = sc.previewSprite;
                }
            }
        }
    }

    public void SelectComponentInfo(ShipComponent shipComponent)
    {
        ShipCreator.Instance.SelectComponentInfo(shipComponent);
    }

    public Dictionary<Guild, List<ShipComponent>> GenerateShipComponentDictionary(DatabaseComponents database)
    {
        Dictionary<Guild, List<ShipComponent>> result = new Dictionary<Guild, List<ShipComponent>>();

        foreach (var guild in database.databaseGuilds)
        {
            // Creation de la liste entrée dans le dictionnaire
            List<ShipComponent> listComponents = new List<ShipComponent>();

            foreach (var guildComponentGO in guild.guildComponents)
            {
                //ici on parcourt la liste des prefabs pour convertir en shipcomponentgo en shipcomponent
                ShipComponentBase goComponent = guildComponentGO.GetComponent<ShipComponentBase>();
                // Prefabs without a ShipComponentBase are skipped, so a guild's list can be
                // shorter than its prefab list.
                if (goComponent != null)
                {
                    listComponents.Add(goComponent.ShipComponentData);
                }
            }

            //Ajout de l'entrée au dictionnaire
            result[guild] = listComponents;
        }

        return result;
    }
}
