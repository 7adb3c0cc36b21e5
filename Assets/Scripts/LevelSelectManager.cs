/*
 * Builds the level-select list. Start reads a JSON file from StreamingAssets through
 * UnityWebRequest, parses it into a StoryCollection, then replaces the container's children with
 * one LevelButton per story. The awaited Start keeps population from running before loading
 * finishes. A story is unlocked when its index is at most the HighestLevelUnlocked value saved in
 * PlayerPrefs.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Threading.Tasks;

public class LevelSelectManager : MonoBehaviour
{
    [SerializeField] private GameObject levelButtonPrefab;
    [SerializeField] private Transform contentContainer;
    [SerializeField] private string storyFileName = "stories.json";
    public const string HIGHEST_LEVEL_UNLOCKED_KEY = "HighestLevelUnlocked";
    private List<StoryData> allStories = new List<StoryData>();

    async void Start()
    {
        await LoadStoriesAsync();
        PopulateLevelButtons();
    }

    async Task LoadStoriesAsync()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, storyFileName);
        // Reading through UnityWebRequest also works on platforms where the StreamingAssets path
        // is a URL rather than a plain file path.
        using (UnityWebRequest www = UnityWebRequest.Get(filePath))
        {
            UnityWebRequestAsyncOperation asyncOperation = www.SendWebRequest();
            while (!asyncOperation.isDone)
            {
                // Yielding lets the request progress across frames without blocking the main
                // thread.
                await Task.Yield();
            }

            if (www.result == UnityWebRequest.Result.Success)
            {
                string jsonString = www.downloadHandler.text;
                try
                {
                    StoryCollection loadedData = JsonUtility.FromJson<StoryCollection>(jsonString);
                    // The expected JSON is an object with a stories array whose entries match the
                    // StoryData fields.
                    allStories = loadedData.stories;
                    Debug.Log($"Successfully loaded {allStories.Count} stories.");
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Error parsing JSON file: {e.Message}");
                }
            }
            else
            {
                Debug.LogError($"Failed to load story file from path: {filePath}. Error: {www.error}");
            }
        }
    }
    private void PopulateLevelButtons()
    {
        if (allStories == null || allStories.Count == 0)
        {
            Debug.LogWarning("No stories found to populate level buttons.");
            return;
        }

        foreach (Transform child in contentContainer)
        {
            // Destroy is deferred to the end of the frame, so the old buttons linger alongside the
            // new ones for this frame.
            Destroy(child.gameObject);
        }

        int highestLevelUnlocked = PlayerPrefs.GetInt(HIGHEST_LEVEL_UNLOCKED_KEY, 0);

        for (int i = 0; i < allStories.Count; i++)
        {
            GameObject buttonGo = Instantiate(levelButtonPrefab, contentContainer);
            LevelButton levelButton = buttonGo.GetComponent<LevelButton>();

            if (levelButton != null)
            {
                // With no saved value the default 0 unlocks only the first story; a stored 2
                // unlocks indices 0, 1 and 2.
                bool isUnlocked = (i <= highestLevelUnlocked);
                string levelTitle = allStories[i].storyTitle;
                
                levelButton.Setup(i, levelTitle, isUnlocked);
            }
            else
            {
                Debug.LogError($"Prefab '{levelButtonPrefab.name}' does not have a LevelButton component.");
            }
        }
    }
}
