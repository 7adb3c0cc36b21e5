using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Tooltip("The object the camera will follow (our TowerTracker).")]
    public Transform targetToFollow;

    [Tooltip("How smoothly the camera catches up to its target.")]
    [Range(0.01f, 1f)] public float smoothSpeed = 0.125f;

    [Tooltip("Vertical offset from the target's position.")]
    public float yOffset = 3f;

    private float initialCameraY;
    private Vector3 targetPosition;

    void Start()
    {
        // Remember the camera's initial height. It will never go below this.
        initialCameraY = transform.position.y;
    }

    // LateUpdate is called after all Update functions.
    // This is the best place for camera logic to ensure the target has already moved.
    void LateUpdate()
    {
        // A destroyed target also compares equal to null here, so the camera stays where it is.
        if (targetToFollow == null)
        {
            return; // Don't do anything if no target is assigned
        }

        // Calculate the ideal height for the camera.
        // It's the HIGHER of two values:
        // 1. The camera's starting height.
        // 2. The target's current height + our desired offset.
        float idealY = Mathf.Max(initialCameraY, targetToFollow.position.y + yOffset);

        // Keep the camera's X and Z position the same, only change its Y.
        targetPosition = new Vector3(transform.position.x, idealY, transform.position.z);

        // Smoothly move the camera from its current position to the target position.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, targetPosition, smoothSpeed);

        // Apply the new position to the camera.
        transform.position = smoothedPosition;
    }
}
