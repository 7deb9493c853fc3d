/*
 * A ScriptableObject asset, created from the editor's Create menu, that holds one ship component's
 * identity, description, type, physical coefficients, metadata and preview sprite. Movement code
 * reads the mass, friction, thrust and the two coefficients.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Quantum Thrusterball/Composant de vaisseau", order = 1)]
public class ShipComponent : ScriptableObject
{
    [Header("General Info")]
    public int ID;
    public string Name;

    [TextArea]
    public string Description;

    public ShipComponentType ComponentType;

    [Header("Physical Properties")]
    public float Mass;
    public float Friction;
    public float Thrust;
    public float Friction2AngularFrictionCoef;
    public float Thrust2AngularThrustCoef;

    [Header("Metadata")]
    public ShipComponentMetadata Metadata;

    [Header("Other Properties")]
    public Sprite previewSprite;

    /// <summary>
    /// Runs in the editor whenever the asset is changed. It only warns about names longer than 32
    /// characters and does not shorten them.
    /// </summary>
    void OnValidate()
    {
        if(Name.Length > 32)
        {
            Debug.LogWarning($"[WARNING] Component {ID} with name [{Name}] is longer than 32 caracters and cannot be searchable in filters.");
        }
    }
}
