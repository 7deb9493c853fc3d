using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ShipArchitecture : MonoBehaviour
{
    private NetworkShip m_NetworkShip;

    [SerializeField] private Transform componentsTransform;

    ulong m_ID = 0;

    public void CreateShip(List<ShipComponentObjectSerializable> datas)
    {
        //Détruit tout les composants de l'architecture du vaisseau.
        foreach (Transform child in componentsTransform)
            if (child.GetComponent<ShipComponentBase>())
                Object.Destroy(child.gameObject);

        StartCoroutine(Coroutine_CreateShip(datas));
    }

    IEnumerator Coroutine_CreateShip(List<ShipComponentObjectSerializable> datas)
    {
        //Give the time to the game to destroy all components
        yield return new WaitForEndOfFrame();

        //Création des composants du vaisseau à partir des données
        m_ID = 0;

        foreach (var component in datas)
        {
            GameObject prefab = ShipLoader.Instance.GetComponentPartWithID(component.componentID);

            if (prefab)
            {
                ShipComponentBase compObj = Instantiate(prefab, componentsTransform).GetComponent<ShipComponentBase>();

                compObj.InitializeComponent(m_NetworkShip, m_ID);
                compObj.SetPosRot(component.xPosition, component.yPosition, component.zPosition, component.alphaRotation, component.betaRotation);
                compObj.SetAssignedKey((KeyCode)component.componentAssignedKey);

                m_ID++;
            }
            else
            {
                Debug.LogWarning($"Impossible de récupérer le composant avec l'identifiant : {component.componentID}.");
            }
        }

        //Init the ship with the new components
        m_NetworkShip.InitShip();
    }

    public void SetNetworkShip(NetworkShip networkShip)
    {
        m_NetworkShip = networkShip;
    }

    /// <summary>
    /// Instantiate a new ShipComponent on the Architecture, accessible for every peoples.
    /// </summary>
    /// <param name="part">the GameObject of the part you want to add</param>
    /// <param name="position">the position of this part</param>
    /// <param name="rotation">the rotation of this part</param>
    public ShipComponentBase AddShipComponent(GameObject part, Vector3 position, Quaternion rotation)
    {
        //Create the component
        var component = Instantiate(part, componentsTransform).GetComponent<ShipComponentBase>();

        //Set the network handler and ID
        component.InitializeComponent(m_NetworkShip, m_ID);
        m_ID++;

        //Set his position and rotation
        component.SetPosRot(position.x, position.y, position.z, rotation.eulerAngles.y, rotation.eulerAngles.z);

        //Init the ship with the new components
        m_NetworkShip.InitShip();

        return component;
    }
}
