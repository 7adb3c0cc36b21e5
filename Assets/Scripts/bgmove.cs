using UnityEngine;

public class bgmove : MonoBehaviour
{
    public int speed; // Speed of the background rotation
    public GameObject BG; // Reference to the background GameObject

    void Start()
    {
    }

    void Update()
    {
        // Rotate the background around the Z-axis continuously
        BG.transform.Rotate(0f, 0f, speed * Time.deltaTime);
    }
}
