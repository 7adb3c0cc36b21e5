using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes its transform by a random offset and takes the offset off again, so it works beside a
/// script that moves the same transform every frame.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    public static CameraShaker Instance { get; private set; }

    private Vector3 currentOffset = Vector3.zero;
    private Coroutine shakeCoroutine;

    void Awake()
    {
        Instance = this;
    }

    public void Shake(float duration, float magnitude, float frequency)
    {
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
        }
        shakeCoroutine = StartCoroutine(ShakeCoroutine(duration, magnitude, frequency));
    }

    IEnumerator ShakeCoroutine(float duration, float magnitude, float frequency)
    {
        float elapsed = 0f;
        float nextMove = 0f;

        while (elapsed < duration)
        {
            if (elapsed >= nextMove)
            {
                Vector3 offset = new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0f);
                transform.position += offset - currentOffset;
                currentOffset = offset;
                nextMove += 1f / frequency;
            }
            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.position -= currentOffset;
        currentOffset = Vector3.zero;
        shakeCoroutine = null;
    }
}
