/*
 * Camera rig that follows the ship given to SetClientShip. Each LateUpdate it moves to a
 * ship-relative position and rotation and eases the child camera toward a zoom point. Right-drag
 * turns the rig's offset rotation and the scroll wheel changes the zoom depth. The field of view
 * widens with speed. Instance points to the last rig that ran Awake.
 */
using UnityEngine;

public class MouseControlledRotation : MonoBehaviour
{
    [SerializeField] private float minimumMagnitudeToFOV;
    [SerializeField] private float minimumFOV = 60f; // FOV minimal
    [SerializeField] private float cameraRollSpeed = 20f; // Vitesse de zoom/dézoom
    [SerializeField] private float cameraMinimumPoint = 5f; // Limite basse (zoom max)
    [SerializeField] private float cameraMaximumPoint = 30f; // Limite haute (dézoom max)
    private NetworkShip target;
    public Vector3 offsetPosition;
    public Vector3 offsetRotation;
    public float offsetCameraPositionGameX;
    public float offsetCameraPositionCreationX;
    public float rotationSpeed = 100f;
    [SerializeField] private Camera main;

    private float xPos;
    private float zPos;

    private Transform targetTransform => target.transform;
    private static MouseControlledRotation instance;
    public static MouseControlledRotation Instance => instance;

    void Awake()
    {
        // Starting zoom depth of the child camera along its local z axis.
        zPos = -15;
        instance = this;
    }

    public void SetClientShip(NetworkShip ship)
    {
        target = ship;
    }

    void LateUpdate()
    {
        if (target)
        {
            // The sideways shift differs between creation mode and in-game flight.
            xPos = target.InCreationMode ? offsetCameraPositionCreationX : offsetCameraPositionGameX;

            // TransformDirection rotates the offset by the ship's rotation, so the rig keeps the
            // same place relative to the ship as it turns.
            Vector3 newOffsetPosition = targetTransform.TransformDirection(offsetPosition);
            transform.position = targetTransform.position + newOffsetPosition;
            transform.eulerAngles = targetTransform.eulerAngles + offsetRotation;

            // The sideways shift scales with depth as xPos * zPos / (2 * max). For example, xPos
            // 4, zPos -15 and max 30 give -1. The position eases toward it by 5 * deltaTime each
            // frame.
            main.transform.localPosition = Vector3.Lerp(
                main.transform.localPosition,
                new Vector3(xPos * zPos / (2 * cameraMaximumPoint), 0, zPos),
                5 * Time.deltaTime
            );

            if (Input.GetMouseButton(1))
            {
                float mouseX = Input.GetAxis("Mouse X");
                float mouseY = Input.GetAxis("Mouse Y");

                // Mouse movement is inverted and scaled by rotationSpeed and deltaTime. It keeps
                // adding to offsetRotation until ResetOffset clears it.
                float pitch = -mouseY * rotationSpeed * Time.deltaTime;
                float yaw = -mouseX * rotationSpeed * Time.deltaTime;

                offsetRotation += new Vector3(pitch, yaw);
            }
            
            if (Input.mouseScrollDelta.y != 0)
            {
                float rollInput = Input.mouseScrollDelta.y;
                // The step starts from the camera's current eased z rather than from zPos. The
                // result is then clamped between cameraMinimumPoint and cameraMaximumPoint.
                float nextZoomPoint = main.transform.localPosition.z + Time.deltaTime * cameraRollSpeed * rollInput;
                zPos = Mathf.Clamp(nextZoomPoint, cameraMinimumPoint, cameraMaximumPoint);
            }
            
            // Dynamic FOV management
            float velocity = target.GetVelocity().sqrMagnitude;
            // Compares squared values, since the velocity here is already sqrMagnitude, so no
            // square root is needed.
            if (velocity >= Mathf.Pow(minimumMagnitudeToFOV, 2))
            {
                // 4 marches : 46 - 53 - 65 - 81
                // FOV = a . ln(velocity) + b
                // a = ( 65 - 53 ) / ( ln(60*46) - ln(13*46) ) = 13.76
                // b = 81 - ( 13.76 . ln(60*46) ) = -44.84
                float targetFOV = 13.76f * Mathf.Log(velocity) - 44.84f;
                // The log is taken of the squared speed. For example, sqrMagnitude 1000 gives
                // 13.76 * 6.91 - 44.84 ≈ 50.2 as the target.
                main.fieldOfView = Mathf.Lerp(main.fieldOfView, targetFOV, 20 * Time.deltaTime);
            }
            else// Default FOV
            {
                main.fieldOfView = Mathf.Lerp(main.fieldOfView, minimumFOV, 5 * Time.deltaTime);
            }
            // Applied after either branch, so the field of view never drops below minimumFOV.
            main.fieldOfView = Mathf.Max(main.fieldOfView, minimumFOV);

        }
    }

    public void ResetOffset()
    {
        offsetRotation = Vector3.zero;
    }
}
