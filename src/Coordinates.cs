/*
 * Each frame, builds a status line from the local player's NetworkShip. The line holds its rounded
 * position, component counts, velocity, angular velocity and quantum state. When there is no
 * player, or the ship has no components yet, a waiting message is shown instead.
 */
using UnityEngine;
using TMPro;

public class Coordinates : MonoBehaviour
{
    [SerializeField] private TMP_Text coordinatesText;

    void Update()
    {
        if (NetworkShip.Me != null)
        {
            NetworkShip myShip = NetworkShip.Me;
            // A ship with zero components counts as not yet built, so the creation-waiting message
            // is shown.
            if (myShip.ClientShipMovement.ComponentAmount != 0)
            {
                string result = string.Format("x: {0}, y: {1}, z: {2} |", Mathf.Round(myShip.transform.position.x), Mathf.Round(myShip.transform.position.y), Mathf.Round(myShip.transform.position.z));

                result += string.Format(" Nbr de composants : {0} (Réacteurs : {1}, Aérofreins : {2}) |", myShip.ClientShipMovement.ComponentAmount, myShip.ClientShipMovement.ReactorAmount, myShip.ClientShipMovement.AirbrakeAmount);
                // The speed is shown as the rounded magnitude, e.g. a velocity of (3, 4, 0) shows
                // 5.
                result += string.Format(" Vitesse : {0} ({1} rapide/s) | ", myShip.GetVelocity(), Mathf.Round(myShip.GetVelocity().magnitude));
                result += string.Format(" Vitesse angulaire : {0} | ", myShip.GetAngularVelocity());
                result += " Quantum : " + (myShip.IsQuantumActivated ? "Activé" : "Desactivé");

                coordinatesText.text = result;
            }
            else
                coordinatesText.text = "En attente de la création d'un vaisseau.";
        }
        else
            coordinatesText.text = "En attente du joueur.";
    }
}
