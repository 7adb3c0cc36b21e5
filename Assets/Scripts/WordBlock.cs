/*
 * Drives one word block in a stacking game. Before dropping, it slides back and forth between two
 * x boundaries; Drop hands it to 2D physics and enables its collider. Each collision shakes the
 * camera, plays the next clip from a shared rotation with a fade, marks the block placed, and
 * calls the manager's game-over method on contact with an object tagged Void. SetWord resizes the
 * sprite and collider to fit the rendered text.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class WordBlock : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 2f;
    public float leftBoundary = -2.5f;
    public float rightBoundary = 2.5f;
    /// <summary>
    /// Either +1 or -1, chosen at random in Start.
    /// </summary>
    private int moveDirection = 1;

    [Header("Sound Settings")]
    public List<AudioClip> collisionSounds;
    [Range(0f, 1f)]
    public float collisionSoundVolume = 0.8f;
    public float fadeOutDuration = 0.5f;
    private AudioSource audioSource;
    private Coroutine activeFadeCoroutine;
    /// <summary>
    /// Static, so every WordBlock shares one clip rotation and the next block's first hit continues
    /// where the last one stopped.
    /// </summary>
    private static int currentSoundIndex = 0;

    private Rigidbody2D rb;
    private TextMeshPro textMesh;
    private BoxCollider2D boxCollider;
    private SpriteRenderer bgSprite;
    private bool isDropped = false;

    [HideInInspector] public bool isPlaced = false;
    public GloomTowerManager manager;
    public ExampleTextManager textEffects;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        boxCollider = GetComponent<BoxCollider2D>();
        textMesh = GetComponentInChildren<TextMeshPro>();
        bgSprite = GetComponent<SpriteRenderer>();
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        audioSource.loop = false;
    }

    void Start()
    {
        if (manager == null) manager = Object.FindObjectOfType<GloomTowerManager>();
        if (textEffects == null) textEffects = Object.FindObjectOfType<ExampleTextManager>();

        // Kinematic with the collider off while sliding, so the block ignores gravity and cannot
        // collide until Drop.
        rb.bodyType = RigidbodyType2D.Kinematic;
        boxCollider.enabled = false;
        gameObject.layer = LayerMask.NameToLayer("Word");
        gameObject.tag = "Word";
        
        moveDirection = (Random.Range(0, 2) == 0) ? 1 : -1;
    }

    public void SetWord(string word)
    {
        if (textMesh == null)
        {
            Debug.LogError("TextMeshPro component not found in children!", gameObject);
            return;
        }

        textMesh.text = word;
        textMesh.ForceMeshUpdate();
        // ForceMeshUpdate first makes the rendered width and height reflect the new word rather
        // than the previous one.
        Vector2 textSize = textMesh.GetRenderedValues(false);
        float horizontalPadding = 0.005f; 
        float verticalPadding = 0.005f;   
        Vector2 finalSize = new Vector2(textSize.x + horizontalPadding, textSize.y + verticalPadding);
        
        if (bgSprite != null)
        {
            // Setting size only affects a sprite drawn in sliced or tiled mode.
            bgSprite.size = finalSize;
        }
        if (boxCollider != null)
        {
            boxCollider.size = finalSize;
        }
    }

    void Update()
    {
        if (!isDropped)
        {
            transform.position += Vector3.right * moveDirection * moveSpeed * Time.deltaTime;
            // Clamping to the boundary on reversal keeps a large frame step from leaving the block
            // outside the range.
            if (transform.position.x >= rightBoundary)
            {
                moveDirection = -1;
                transform.position = new Vector3(rightBoundary, transform.position.y, transform.position.z);
            }
            else if (transform.position.x <= leftBoundary)
            {
                moveDirection = 1;
                transform.position = new Vector3(leftBoundary, transform.position.y, transform.position.z);
            }
        }
    }

    public void Drop()
    {
        if (isDropped) return;
        isDropped = true;
        rb.bodyType = RigidbodyType2D.Dynamic;
        if (textEffects != null)
        {
            textEffects.ShowShockEffect();
        }
        rb.mass = 1.0f;
        rb.gravityScale = 3.5f;
        rb.linearDamping = 1.5f; 
        rb.angularDamping = 2.5f; 
        boxCollider.enabled = true;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Runs on every collision of this block, including contacts with other blocks.
        CameraShaker.Instance.Shake(0.05f, 0.1f, 20f);
        
        PlayNextCollisionSoundWithFade();

        if (isDropped && !isPlaced)
        {
            isPlaced = true;
        }

        if (collision.gameObject.CompareTag("Void"))
        {
            Debug.Log("Word collided with Void! Game Over triggered.");
            if (manager != null)
            {
                manager.TriggerGameOver();
            }
            else
            {
                Debug.LogError("GloomTowerManager reference is null on WordBlock!");
            }
        }
    }
    
    private void PlayNextCollisionSoundWithFade()
    {
        if (collisionSounds == null || collisionSounds.Count == 0) return;

        // Stopping the previous fade first keeps two fades from fighting over the same volume.
        if (activeFadeCoroutine != null)
        {
            StopCoroutine(activeFadeCoroutine);
        }

        audioSource.clip = collisionSounds[currentSoundIndex];
        audioSource.volume = this.collisionSoundVolume;
        audioSource.Play();

        activeFadeCoroutine = StartCoroutine(FadeOutAudio());

        // Advances the shared index with wraparound: with three clips the sequence runs 0, 1, 2,
        // 0.
        currentSoundIndex = (currentSoundIndex + 1) % collisionSounds.Count;
    }

    IEnumerator FadeOutAudio()
    {
        float startVolume = audioSource.volume;
        float timer = 0f;

        while (timer < fadeOutDuration)
        {
            timer += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(startVolume, 0f, timer / fadeOutDuration);
            yield return null; 
        }
        
        // Volume is restored after Stop, so the source is left at its starting level for the next
        // clip.
        audioSource.Stop();
        audioSource.volume = startVolume; 
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        // Checking during ongoing contact as well as on entry means a block resting on Void keeps
        // calling TriggerGameOver every physics step.
        if (collision.gameObject.CompareTag("Void"))
        {
            if (manager != null)
            {
                manager.TriggerGameOver();
            }
        }
    }
}
