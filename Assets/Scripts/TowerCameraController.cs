/*
 * Moves the camera vertically so the top of the placed tower stays near the top of the view. Each
 * LateUpdate scans the tower container's children for placed WordBlocks, records the highest block
 * top, converts it into a target camera centre Y and SmoothDamps toward it, keeping X and Z
 * unchanged. If no container is assigned, Start takes it from a GloomTowerManager found in the
 * scene; if none is found, LateUpdate returns at once and the camera stays put. ResetCamera
 * returns to the position captured in Start.
 */
using UnityEngine;

public class TowerCameraController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform towerContainer;

    [Header("Camera Settings")]
    [SerializeField] private float followSpeed = 3f;
    [SerializeField] private float offsetFromTop = 5f;
    [SerializeField] private float minCameraY = 0f;
    [SerializeField] private float smoothTime = 0.3f;

    [Header("Viewing Area")]
    [SerializeField] private float viewportTopPadding = 0.2f;

    private float highestTowerY;
    private float targetY;
    private float velocity;
    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
        targetY = transform.position.y;

        if (towerContainer == null)
        {
            var towerManager = FindObjectOfType<GloomTowerManager>();
            if (towerManager != null)
            {
                towerContainer = towerManager.towerContainer;
            }
            else
            {
                Debug.LogError("TowerCameraController: Cannot find TowerContainer!");
            }
        }

        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            cam.backgroundColor = Color.black;
        }
    }

    void LateUpdate()
    {
        if (towerContainer == null) return;

        CalculateHighestTowerPoint();
        CalculateTargetCameraPosition();
        MoveCameraSmoothly();
    }

    void CalculateHighestTowerPoint()
    {
        // Reset every frame, so the height drops when blocks are removed, and a tower lying
        // entirely below Y 0 reports 0.
        highestTowerY = 0f;

        foreach (Transform child in towerContainer)
        {
            WordBlock block = child.GetComponent<WordBlock>();
            if (block != null && block.isPlaced)
            {
                BoxCollider2D col = child.GetComponent<BoxCollider2D>();
                SpriteRenderer sr = child.GetComponent<SpriteRenderer>();

                float blockTop = child.position.y;
                if (col != null)
                {
                    // Adding half the collider's local height to the block's position gives its
                    // top edge when the pivot is at the centre. The sprite's size is used only
                    // when the block has no collider.
                    blockTop += col.size.y / 2f;
                }
                else if (sr != null)
                {
                    blockTop += sr.size.y / 2f;
                }

                if (blockTop > highestTowerY)
                {
                    highestTowerY = blockTop;
                }
            }
        }
    }

    void CalculateTargetCameraPosition()
    {
        Camera cam = GetComponent<Camera>();
        float viewHeight = cam.orthographicSize * 2f;

        // Calculate position to keep highest tower in visible area
        // We want the highest tower to appear at viewportTopPadding from top of screen
        float desiredCameraTop = highestTowerY + (viewHeight * viewportTopPadding);
        // Example: orthographicSize 5 gives viewHeight 10. With padding 0.2 and a highest top of
        // 8, the desired view top is 10 and the centre 5, so the top block sits 2 units below the
        // upper edge.
        float cameraCenterY = desiredCameraTop - cam.orthographicSize;

        // Apply minimum Y constraint
        targetY = Mathf.Max(minCameraY, cameraCenterY);

        // Stay at the starting position while the tower is still very low
        if (highestTowerY < 1f)
        {
            // Below 1 unit the start Y overrides even minCameraY, so the camera holds still while
            // the first low blocks are placed.
            targetY = startPosition.y;
        }
    }

    /// <summary>
    /// SmoothDamp eases toward targetY over roughly smoothTime seconds, and followSpeed caps the
    /// speed in units per second. The velocity field carries momentum between frames through the
    /// ref argument.
    /// </summary>
    void MoveCameraSmoothly()
    {
        // Smooth damp for natural movement
        float smoothedY = Mathf.SmoothDamp(
            transform.position.y,
            targetY,
            ref velocity,
            smoothTime,
            followSpeed
        );

        // Apply position while maintaining X
        transform.position = new Vector3(
            transform.position.x,
            smoothedY,
            transform.position.z
        );
    }

    void OnDrawGizmos()
    {
        // highestTowerY and targetY are computed only in play mode, so the gizmos are skipped
        // otherwise.
        if (!Application.isPlaying || towerContainer == null) return;

        // Visualize highest tower point
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(
            new Vector3(-10f, highestTowerY, 0),
            new Vector3(10f, highestTowerY, 0)
        );
        Gizmos.DrawWireSphere(new Vector3(0, highestTowerY, 0), 0.3f);

        // Visualize target camera position
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(
            new Vector3(transform.position.x, targetY, transform.position.z),
            new Vector3(0.5f, 0.5f, 0.5f)
        );

        // Visualize camera view bounds
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            float viewHeight = cam.orthographicSize * 2f;
            float viewWidth = viewHeight * cam.aspect;

            Gizmos.color = new Color(0, 1, 0, 0.3f);
            Gizmos.DrawWireCube(
                transform.position,
                new Vector3(viewWidth, viewHeight, 0)
            );
        }
    }

    public void ResetCamera()
    {
        transform.position = startPosition;
        targetY = startPosition.y;
        // Zeroing velocity stops SmoothDamp from carrying old momentum past the reset.
        velocity = 0f;
    }

    public float GetHighestTowerPoint()
    {
        return highestTowerY;
    }

    public void SetFollowSpeed(float speed)
    {
        followSpeed = speed;
    }
}
