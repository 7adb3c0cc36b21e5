/*
 * Runs one level of a word-stacking game. Start reads the level index from PlayerPrefs, scales the
 * fall speed by it, and loads the stories from a JSON file in streaming assets. It then walks the
 * chosen story sentence by sentence and word by word, spawning each word as a block above the
 * current tower top. A mouse click drops the falling block, adds a point, and schedules the next
 * spawn half a second later. When the sentences run out, the unlock record is raised and the
 * ending screen is shown; TriggerGameOver instead reloads the scene after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Networking;
using System.Threading.Tasks;
using System.IO;

public class GloomTowerManager : MonoBehaviour
{
    // SINGLETON PATTERN: Allows easy access from other scripts
    public static GloomTowerManager Instance { get; private set; }

    [Header("Data Source")]
    [SerializeField] private string storyFileName = "stories.json";
    /// <summary>
    /// Replaced by the parsed collection on a successful load; if loading fails it stays empty,
    /// which Start treats as the error case.
    /// </summary>
    private List<StoryData> allStories = new List<StoryData>();
    private StoryData currentStory;
    public SmoothBackgroundScroller backgroundScroller; // Assign this in the Inspector
    public CameraShaker CameraShaker;

    [Header("Game Settings")]
    public float baseMoveSpeed = 2f;
    /// <summary>
    /// Compounded once per level: level 2 with the defaults gives 2 × 1.1² = 2.42.
    /// </summary>
    public float speedMultiplierPerLevel = 1.1f;

    [Header("Spawn Settings")]
    public float spawnOffsetAboveTower = 8f;

    [Header("Current Progress")]
    private int currentLevel;
    private int currentSentenceIndex;
    private int currentWordIndex;
    private List<string> currentWords;

    [Header("UI References")]
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI currentWordText;
    public Transform towerContainer;
    public GameObject wordBlockPrefab;
    public RectTransform backgroundRectTransform;

    [Header("Camera Settings")]
    public Camera gameCamera;

    private float highestTowerY;
    private float currentMoveSpeed;
    private Vector3 currentSpawnPosition;

    // Game State
    private GameObject currentFallingWord;
    /// <summary>
    /// True from a spawn until the click that drops it; Update only calls DropWord while it is set.
    /// </summary>
    private bool isWordFalling;
    private bool isGameReady;
    /// <summary>
    /// Set on level completion or game over, and nothing here clears it; the scene reload in
    /// RestartLevel starts from false again.
    /// </summary>
    private bool isGamePaused;

    // Singleton Setup
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            // A second manager removes itself and returns early, so it never touches the camera or
            // the spawn point.
            Destroy(gameObject);
            return;
        }

        if (gameCamera == null) gameCamera = Camera.main;

        // Set the camera background color to solid black.
        if (gameCamera != null)
        {
            gameCamera.backgroundColor = Color.black;
        }

        // Placeholder spawn point until UpdateSpawnPosition recomputes it before the first word.
        currentSpawnPosition = new Vector3(0, spawnOffsetAboveTower, 0);
    }

    /// <summary>
    /// Unity does not wait on this async Start, so frames keep running during the load; Update and
    /// SpawnNextWord do nothing until isGameReady is set.
    /// </summary>
    async void Start()
    {
        currentLevel = PlayerPrefs.GetInt("LevelToLoad", 0);
        // Level 0 keeps baseMoveSpeed, because any multiplier to the power 0 is 1.
        currentMoveSpeed = baseMoveSpeed * Mathf.Pow(speedMultiplierPerLevel, currentLevel);

        await LoadStoriesAsync();

        if (allStories != null && allStories.Count > 0)
        {
            isGameReady = true;
            StartNewLevel();
        }
        else
        {
            levelText.text = "ERROR: NO STORIES FOUND";
            Debug.LogError("Failed to load stories or no stories available.");
        }
    }

    // Asynchronous method to load stories from JSON using a two-step process.
    private async Task LoadStoriesAsync()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, storyFileName);

        using (UnityWebRequest www = UnityWebRequest.Get(filePath))
        {
            var asyncOperation = www.SendWebRequest();
            // Polls the request, yielding between checks so the frame loop is not blocked while
            // the file is read.
            while (!asyncOperation.isDone)
            {
                await Task.Yield();
            }

            if (www.result == UnityWebRequest.Result.Success)
            {
                string jsonString = www.downloadHandler.text;
                try
                {
                    // A malformed file throws here and is logged, leaving allStories as it was
                    // before.
                    StoryCollection collection = JsonUtility.FromJson<StoryCollection>(jsonString);
                    allStories = collection.stories;
                    Debug.Log($"Successfully loaded {allStories.Count} stories.");
                }
                catch (Exception e)
                {
                    Debug.LogError("Error parsing JSON file: " + e.Message);
                }
            }
            else
            {
                Debug.LogError($"Failed to load story file from path: {filePath}. Error: {www.error}");
            }
        }
    }

    private void Update()
    {
        if (isGamePaused || !isGameReady) return;

        if (Input.GetMouseButtonDown(0) && isWordFalling)
        {
            DropWord();
        }
    }

    private void StartNewLevel()
    {
        // Guards against a stored level index past the last story, for example index 5 with only 5
        // stories loaded.
        if (currentLevel >= allStories.Count)
        {
            Debug.LogError("Attempted to start a level that doesn't exist. Returning to menu.");
            SceneManager.LoadScene("LevelSelectScene");
            return;
        }

        currentStory = allStories[currentLevel];
        currentSentenceIndex = 0;
        highestTowerY = 0f;

        levelText.text = currentStory.storyTitle;

        StartNewSentence();
    }

    private void StartNewSentence()
    {
        // Progress is reported before the end check, so finishing the last of 4 sentences reports
        // 4/4 = 1.
        AtmosphereController.Instance?.UpdateProgress((float)currentSentenceIndex / currentStory.sentences.Count);
        if (currentSentenceIndex >= currentStory.sentences.Count)
        {
            ShowLevelComplete();
            return;
        }

        string fullSentence = currentStory.sentences[currentSentenceIndex];
        // Splits on single spaces; each piece becomes one block.
        currentWords = new List<string>(fullSentence.Split(' '));
        currentWordIndex = 0;

        SpawnNextWord();
    }

    private void SpawnNextWord()
    {
        // Also stops the delayed Invoke from DropWord from spawning after completion or game over.
        if (isGamePaused || !isGameReady) return;

        // Once the sentence's words are used up, control moves to the next sentence, which either
        // ends the level or spawns that sentence's first word.
        if (currentWordIndex >= currentWords.Count)
        {
            currentSentenceIndex++;
            StartNewSentence();
            return;
        }

        // Runs before Instantiate, so the tower height is measured without the new block.
        UpdateSpawnPosition();
        string wordToSpawn = currentWords[currentWordIndex];

        // Parented to towerContainer so that UpdateTowerHeight counts it in later measurements.
        currentFallingWord = Instantiate(wordBlockPrefab, currentSpawnPosition, Quaternion.identity, towerContainer);

        WordBlock wordBlock = currentFallingWord.GetComponent<WordBlock>();
        if (wordBlock != null)
        {
            wordBlock.SetWord(wordToSpawn);
            wordBlock.moveSpeed = currentMoveSpeed;
        }

        currentWordText.text = wordToSpawn.ToUpper();
        isWordFalling = true;
        // Advanced after spawning, so the index now points at the next word.
        currentWordIndex++;
    }

    private void UpdateSpawnPosition()
    {
        UpdateTowerHeight();
        // The spawn point sits a fixed offset above the tower top: a top at 5.2 with offset 8
        // gives a spawn height of 13.2.
        float newSpawnY = Mathf.Max(spawnOffsetAboveTower, highestTowerY + spawnOffsetAboveTower);
        currentSpawnPosition = new Vector3(0, newSpawnY, 0);
    }

    private void UpdateTowerHeight()
    {
        // Starts at 0, so an empty container, or blocks lying wholly below 0, give a height of 0.
        float currentHighest = 0f;
        foreach (Transform child in towerContainer)
        {
            // Inactive children and children without a Collider2D are ignored.
            if (child.gameObject.activeSelf)
            {
                Collider2D col = child.GetComponent<Collider2D>();
                if (col != null)
                {
                    // The top edge is the transform's y plus half the collider height: a block at
                    // y 2 with extents 0.5 has its top at 2.5.
                    float blockTopY = child.position.y + col.bounds.extents.y;
                    if (blockTopY > currentHighest)
                    {
                        currentHighest = blockTopY;
                    }
                }
            }
        }
        highestTowerY = currentHighest;
    }

    private void DropWord()
    {
        if (currentFallingWord == null) return;

        // The score, the camera shake and the scroll still happen even if the block has no
        // WordBlock component.
        currentFallingWord.GetComponent<WordBlock>()?.Drop();
        SecureScoreManager.AddScore(1);
        if (this.CameraShaker != null)
        {
            this.CameraShaker.Shake(0.15f, 0.1f, 20f);
        }
        // Clearing the flag ignores further clicks until the next word spawns.
        isWordFalling = false;

        // If a word is dropped manually, we must manually trigger the scroll.
        if (backgroundScroller != null)
        {
            backgroundScroller.TriggerScroll();
        }

        // Invoke uses scaled time, so the 0.5 s delay stretches while Time.timeScale is lowered.
        Invoke(nameof(SpawnNextWord), 0.5f);
    }

    private void ShowLevelComplete()
    {
        isGamePaused = true;
        currentWordText.text = "COMPLETE!";

        int highestUnlocked = PlayerPrefs.GetInt(LevelSelectManager.HIGHEST_LEVEL_UNLOCKED_KEY, 0);
        // The record only ever rises: finishing level 1 while level 3 is already unlocked leaves
        // it at 3.
        if (currentLevel >= highestUnlocked)
        {
            PlayerPrefs.SetInt(LevelSelectManager.HIGHEST_LEVEL_UNLOCKED_KEY, currentLevel + 1);
            PlayerPrefs.Save();
        }

        EndingScreen.Instance.ShowEnding(currentStory, currentStory.sentences);
    }

    public void TriggerGameOver()
    {
        // Repeated calls, or a call after the level is complete, are ignored, so only one restart
        // is scheduled.
        if (isGamePaused) return;

        isGamePaused = true;
        Debug.Log("GAME OVER!");

        if (currentWordText != null)
        {
            currentWordText.text = "GAME OVER";
        }

        Invoke(nameof(RestartLevel), 2f);
    }

    public void RestartLevel()
    {
        // Reloading rebuilds every field; LevelToLoad is unchanged, so Start picks the same level
        // again.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    // This method is Unity's built-in tool for drawing in the editor.
    private void OnDrawGizmos()
    {
        // Only draw the gizmos if the game is running to avoid errors in the editor.
        if (!Application.isPlaying) return;

        // Set the color of the drawing (green).
        Gizmos.color = Color.green;

        // What it does: Draws a wire sphere where we calculated the new block should spawn.
Gizmos.DrawWireSphere(currentSpawnPosition, 0.5f);

        // What it does: Draws a line at the height of the new spawn point.
        // This is perfect for visualizing if the spawn point is placed correctly.
        Gizmos.DrawLine(new Vector3(-5, currentSpawnPosition.y, 0), new Vector3(5, currentSpawnPosition.y, 0));

        // Set a new color for the next drawing (e.g., cyan).
        Gizmos.color = Color.cyan;

        // What it does: Draws a line at the exact height of the highest block in the tower.
        // This lets us see the "real" tower height that our calculation is based on.
        Gizmos.DrawLine(new Vector3(-5, highestTowerY, 0), new Vector3(5, highestTowerY, 0));
    }
}
