/*
 * Computes the ship's next velocity and angular velocity from its components. When a reactor's
 * assigned key is pressed, it pushes along a direction set by its alpha and beta angles. Every
 * component applies friction proportional to the current velocity, and a pressed airbrake raises
 * its friction to 1000. The component list is read live from NetworkShip, so SetNetworkShip must
 * run before InitShip, NextStep or the count properties. InitShip caches the total mass and each
 * component's offset from the mass-weighted center, and NextStep reads those cached offsets by
 * index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ShipMovement : MonoBehaviour
{
    /// <summary>
    /// Goes through m_NetworkShip on every access, so it throws until SetNetworkShip has been
    /// called.
    /// </summary>
    List<ShipComponentBase> ShipComponentList { get { return m_NetworkShip.ShipComponentList; } }

    /// <summary>
    /// Counts null entries too. NextStep uses this count only to skip an empty ship.
    /// </summary>
    int AmountOfComponents { get { return ShipComponentList.Count; } }
    /// <summary>
    /// Built by InitShip in the order of ShipComponentList: each component's position minus the
    /// mass-weighted center.
    /// </summary>
    List<Vector3> RelativePositions = new List<Vector3>();

    Rigidbody m_Rigidbody;

    //Reference to NetworkShip script (Every ship of every peoples)
    NetworkShip m_NetworkShip = null;

    /// <summary>
    /// Sum of component masses set by InitShip. It divides both velocity updates, so a value of
    /// zero yields infinite or NaN results.
    /// </summary>
    public float SystemMass{get; private set;}
    public int ComponentAmount { get { if (ShipComponentList != null) return ShipComponentList.Count; else return 0; } }
    public int ReactorAmount { get { if (ShipComponentList != null) return ShipComponentList.Count(c => c.IsReactor); else return 0; } }
    public int AirbrakeAmount { get { if (ShipComponentList != null) return ShipComponentList.Count(c => c.IsAirbrake); else return 0; } }
    /// <summary>
    /// Always false on a server-only instance, because it requires IsClient.
    /// </summary>
    public bool IsOwner { get { if (m_NetworkShip.IsClient) return m_NetworkShip.IsOwner; return false; } }

    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }


    /// <summary>
    /// Velocities are zeroed only when switching to kinematic with forceStopMovement, and this
    /// happens before the flag changes.
    /// </summary>
    public void SetKinematic(bool isKinematic, bool forceStopMovement = false)
    {
        if(isKinematic && forceStopMovement)
            StopMovement();

        m_Rigidbody.isKinematic = isKinematic;
    }

    public Vector3 GetVelocity()
    {
        return m_Rigidbody.velocity;
    }

    public Vector3 GetAngularVelocity()
    {
        return m_Rigidbody.angularVelocity;
    }

    /// <summary>
    /// Overwrites both rigidbody velocities directly, with no simulation step.
    /// </summary>
    public void SetClientVelocityAndAngularVelocity(Vector3 velocity, Vector3 angularVelocity)
    {
        m_Rigidbody.velocity = velocity;
        m_Rigidbody.angularVelocity = angularVelocity;
    }

    /// <summary>
    /// The mass is summed first because GetRelativePosition divides by SystemMass.
    /// </summary>
    public void InitShip()
    {
        //Set the ship mass (don't work with add comp)
        SystemMass = ShipComponentList.Select(m => m.ShipComponentData.Mass).Sum();

        //We pré-compute the positions vectors (doesn't move during the game)
        RelativePositions = ShipComponentList.Select(c => GetRelativePosition(c)).ToList();

        //Reset the rigidBody components
        m_Rigidbody.ResetCenterOfMass();

        // The rigidbody gets the same mass that the custom equations use.
        m_Rigidbody.mass = SystemMass;

        //Save the ship in a list type
        m_NetworkShip.GetSerializedDatas();
    }

    /// <summary>
    /// Places the ship at the fixed point (0, 20, 0) with no rotation. Velocities are cleared only
    /// when the body is not kinematic.
    /// </summary>
    public void TeleportToSpawn()
    {
        transform.position = new Vector3(0, 20, 0);
        transform.rotation = Quaternion.identity;

        if(!m_Rigidbody.isKinematic)
            StopMovement();
    }

    //Computing the next velocity of the ship based on its engine and configuration
    private Vector3 GetNextVelocity(Vector3 LastVelocity)
    {
        // Parallel lists are filled in the same order, one entry for each non-null component.
        List<float> thrusts = new List<float>();
        List<float> frictions = new List<float>();
        List<float> masses = new List<float>();
        List<float> xPositions = new List<float>();
        List<float> yPositions = new List<float>();
        List<float> zPositions = new List<float>();
        List<float> alphaRotations = new List<float>();
        List<float> betaRotations = new List<float>();
        int amountOfComponents = 0;

        foreach (ShipComponentBase component in ShipComponentList)
        {
            // Null entries are skipped and not counted, which keeps every list the same length as
            // amountOfComponents.
            if (component != null)
            {
                bool isPressed = component.IsAssignedKeyPressed;

                bool isReactorPressed = isPressed && component.IsReactor;
                bool isAirbrakePressed = isPressed && component.IsAirbrake;

                float thrust = isReactorPressed ? component.ShipComponentData.Thrust : 0;

                thrusts.Add(thrust);
                // A pressed airbrake replaces its own friction with 1000. Unpressed airbrakes keep
                // their data friction.
                frictions.Add(isAirbrakePressed ? 1000 : component.ShipComponentData.Friction);
                masses.Add(component.ShipComponentData.Mass);
                xPositions.Add(component.XPosition);
                yPositions.Add(component.YPosition);
                zPositions.Add(component.ZPosition);
                // Angles are stored in degrees and converted here because Mathf trigonometry takes
                // radians.
                alphaRotations.Add(Mathf.Deg2Rad * component.AlphaRotation);
                betaRotations.Add(Mathf.Deg2Rad * component.BetaRotation);

                amountOfComponents++;
            }
        }

        // The update works in ship-local space so that each component's angles line up with the
        // ship axes. The result is converted back to world space below.
        Vector3 v_initial = transform.InverseTransformDirection(LastVelocity);

        Vector3 sum = Vector3.zero;

        for (int i = 0; i < amountOfComponents; i++)
        {
            // Thrust direction is (cosβ·cosα, sinβ, −cosβ·sinα). With α=β=0 it pushes along local
            // +x, α=90° pushes along −z, and β=90° pushes along +y. Friction subtracts friction ×
            // velocity on each axis.
            sum += (thrusts[i] * Mathf.Cos(betaRotations[i]) * Mathf.Cos(alphaRotations[i]) - frictions[i] * v_initial.x) * Vector3.right;
            sum += (thrusts[i] * Mathf.Sin(betaRotations[i]) - frictions[i] * v_initial.y) * Vector3.up;
            sum += (-thrusts[i] * Mathf.Cos(betaRotations[i]) * Mathf.Sin(alphaRotations[i]) - frictions[i] * v_initial.z) * Vector3.forward;
        }

        // Explicit Euler step, v = v0 + F·dt/M. For example, thrust 100, friction 1, v0.x 2, mass
        // 10 and dt 0.02 give F.x = 98 and v.x = 2.196.
        Vector3 v_un_sur_dt = (sum * Time.fixedDeltaTime) / SystemMass + v_initial;

        v_un_sur_dt = transform.TransformDirection(v_un_sur_dt);

        return v_un_sur_dt;
    }

    /// <summary>
    /// Recomputes the mass-weighted sum over the whole list on every call. Unlike the velocity
    /// loops, it does not skip null entries.
    /// </summary>
    private Vector3 GetRelativePosition(ShipComponentBase component)
    {
        Vector3 center = Vector3.zero;

        foreach (ShipComponentBase comp in ShipComponentList)
        {
            center += comp.XPosition * comp.ShipComponentData.Mass * Vector3.right;
            center += comp.YPosition * comp.ShipComponentData.Mass * Vector3.up;
            center += comp.ZPosition * comp.ShipComponentData.Mass * Vector3.forward;
        }

        // For example, mass 1 at x=0 and mass 3 at x=4 give a center at x=3, so the relative x
        // values are −3 and 1.
        return Vector3.zero + (component.XPosition - center.x / SystemMass) * Vector3.right + (component.YPosition - center.y / SystemMass) * Vector3.up + (component.ZPosition - center.z / SystemMass) * Vector3.forward;
    }

    private Vector3 GetNextAngularVelocity(Vector3 LastAngularVelocity)
    {
        List<float> friction2AngularFrictionCoefs = new List<float>();
        List<float> thrust2AngularThrustCoefs = new List<float>();
        List<float> thrusts = new List<float>();
        List<float> frictions = new List<float>();
        List<float> masses = new List<float>();
        List<float> xPositions = new List<float>();
        List<float> yPositions = new List<float>();
        List<float> zPositions = new List<float>();
        List<float> alphaRotations = new List<float>();
        List<float> betaRotations = new List<float>();

        int amountOfComponents = 0;

        foreach (ShipComponentBase component in ShipComponentList)
        {
            if (component != null)
            {
                bool isPressed = component.IsAssignedKeyPressed;

                bool isReactorPressed = isPressed && component.IsReactor;
                bool isAirbrakePressed = isPressed && component.IsAirbrake;

                float thrust = isReactorPressed ? component.ShipComponentData.Thrust : 0;

                thrusts.Add(thrust);
                frictions.Add(isAirbrakePressed ? 1000 : component.ShipComponentData.Friction);
                friction2AngularFrictionCoefs.Add(component.ShipComponentData.Friction2AngularFrictionCoef);
                thrust2AngularThrustCoefs.Add(component.ShipComponentData.Thrust2AngularThrustCoef);
                masses.Add(component.ShipComponentData.Mass);
                xPositions.Add(component.XPosition);
                yPositions.Add(component.YPosition);
                zPositions.Add(component.ZPosition);
                alphaRotations.Add(Mathf.Deg2Rad * component.AlphaRotation);
                betaRotations.Add(Mathf.Deg2Rad * component.BetaRotation);

                amountOfComponents++;
            }
        }

        // The angular velocity is brought into local space, as in the linear update.
        Vector3 w_initial = transform.InverseTransformDirection(LastAngularVelocity);

        Vector3 sum = Vector3.zero;

        for (int i = 0; i < amountOfComponents; i++)
        {
            // Each axis term is added only when both relative coordinates perpendicular to that
            // axis are nonzero. The thrust lever uses raw component positions, while damping uses
            // the distance from the axis, sqrt(y²+z²) for x.
            if (RelativePositions[i].y != 0 && RelativePositions[i].z != 0)
                sum += (thrust2AngularThrustCoefs[i] * thrusts[i] * (-yPositions[i] * Mathf.Cos(betaRotations[i]) * Mathf.Sin(alphaRotations[i]) - zPositions[i] * Mathf.Sin(betaRotations[i]))
                    - Mathf.Sqrt(RelativePositions[i].y * RelativePositions[i].y + RelativePositions[i].z * RelativePositions[i].z) * friction2AngularFrictionCoefs[i] * frictions[i] * w_initial.x) / SystemMass * Vector3.right;
            // Y-axis term: same pattern, with the x and z coordinates.
            if (RelativePositions[i].x != 0 && RelativePositions[i].z != 0)
                sum += (thrust2AngularThrustCoefs[i] * thrusts[i] * (xPositions[i] * Mathf.Cos(betaRotations[i]) * Mathf.Sin(alphaRotations[i]) - zPositions[i] * Mathf.Cos(alphaRotations[i]) * Mathf.Cos(betaRotations[i]))
                    - Mathf.Sqrt(RelativePositions[i].x * RelativePositions[i].x +      RelativePositions[i].z * RelativePositions[i].z) * friction2AngularFrictionCoefs[i] * frictions[i] * w_initial.y) / SystemMass * Vector3.up;
            // Z-axis term: same pattern, with the x and y coordinates.
            if (RelativePositions[i].x != 0 && RelativePositions[i].y != 0)
                sum += (thrust2AngularThrustCoefs[i] * thrusts[i] * (xPositions[i] * Mathf.Sin(betaRotations[i])                                       - yPositions[i] * Mathf.Cos(betaRotations[i]) * Mathf.Cos(alphaRotations[i]))
                    - Mathf.Sqrt(RelativePositions[i].x * RelativePositions[i].x +      RelativePositions[i].y * RelativePositions[i].y) * friction2AngularFrictionCoefs[i] * frictions[i] * w_initial.z) / SystemMass * Vector3.forward;
        }

        // Mass is already divided out in each term, and no inertia tensor is used: the step is w =
        // w0 + sum·dt.
        Vector3 w_un_sur_dt = sum * Time.fixedDeltaTime + w_initial;

        w_un_sur_dt = transform.TransformDirection(w_un_sur_dt);

        return w_un_sur_dt;
    }

    /// <summary>
    /// Linear velocity is updated before angular velocity. Both use fixedDeltaTime, so each call
    /// advances one fixed physics step.
    /// </summary>
    public void NextStep()
    {
        if(AmountOfComponents != 0)
        {
            m_Rigidbody.velocity = GetNextVelocity(m_Rigidbody.velocity);
            m_Rigidbody.angularVelocity = GetNextAngularVelocity(m_Rigidbody.angularVelocity);
        }
    }

    /// <summary>
    /// Zeroes linear and angular velocity without changing the kinematic state.
    /// </summary>
    public void StopMovement()
    {
        m_Rigidbody.velocity        = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Red shows velocity. Green shows angular velocity drawn ten times its value.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (m_Rigidbody == null) return;

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + m_Rigidbody.velocity);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + m_Rigidbody.angularVelocity * 10);
    }

    /// <summary>
    /// Must be called before any method that reads ShipComponentList.
    /// </summary>
    public void SetNetworkShip(NetworkShip networkShip) { m_NetworkShip = networkShip; }
}
