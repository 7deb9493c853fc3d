/*
 * Holds a serialized Rigidbody reference and a private Vector3 position field.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    [SerializeField]
    private Rigidbody ballRigidBody;
    private Vector3   secondOrderBallPosition;
}
