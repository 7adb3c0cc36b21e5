using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using System;

public class LeaderboardManager : MonoBehaviour
{
    // ------------------------------------------------------------------
    // Class Data Structures
    // ------------------------------------------------------------------
    [System.Serializable]
    private class LeaderboardEntryData
    {
        public string name;
        public int score;
    }

    [System.Serializable]
    private class LeaderboardList
    {
        public LeaderboardEntryData[] entries;
    }

    // ------------------------------------------------------------------
    [Header("Server Configuration")]
    [SerializeField] private string ServerUrl = "https://leaderboard.example";
    private const string SecretKey = "YOUR_SECRET_KEY"; // Must match the server's key

    [Header("UI Panels")]
    [SerializeField] private GameObject nameInputPanel;
    [SerializeField] private GameObject leaderboardPanel; // The panel with Submit, Refresh, etc.
    [SerializeField] private GameObject errorPanel;

    [Header("Name Input UI")]
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private Button submitNameButton;
    [SerializeField] private TextMeshProUGUI nameErrorText; // For showing "Name must be at least 3 characters."

    [Header("Leaderboard UI")]
    [SerializeField] private Button submitScoreButton;
    [SerializeField] private Button refreshButton;
    [SerializeField] private TextMeshProUGUI statusText; // For general messages like "Loading..." or "Score not high enough."
    [SerializeField] private GameObject scoreEntryPrefab;
    [SerializeField] private Transform scoreEntryContainer;

    [Header("Error UI")]
    [SerializeField] private TextMeshProUGUI errorText;
    [SerializeField] private Button closeErrorButton;

    // Player Preferences Keys
    private const string PlayerNameKey = "PlayerName";
    private const string LastSubmittedScoreKey = "LastSubmittedScore";

    private bool _isSubmittingOrRefreshing = false;

    private List<GameObject> _instantiatedEntries = new List<GameObject>();

    void Start()
    {
        // --- Add Button Listeners ---
        submitNameButton.onClick.AddListener(OnSubmitName);
        submitScoreButton.onClick.AddListener(OnSubmitScore);
        refreshButton.onClick.AddListener(OnRefresh);
        closeErrorButton.onClick.AddListener(CloseErrorPanel);

        // --- Initial Panel State ---
        leaderboardPanel.SetActive(false);
        errorPanel.SetActive(false);
        if (nameErrorText) nameErrorText.text = ""; // Clears any old error on start

        // Check if the player has a name. If so, skip the name input panel.
        if (PlayerPrefs.HasKey(PlayerNameKey))
        {
            nameInputPanel.SetActive(false);
            ShowLeaderboard();
        }
        else
        {
            nameInputPanel.SetActive(true);
            // The ShowLeaderboard() call will now happen after they enter a valid name.
        }
    }

    // ------------------------------------------------------------------
    // PANEL MANAGEMENT & ACTIONS
    // ------------------------------------------------------------------
    
    private void OnSubmitName()
    {
        string playerName = nameInputField.text.Trim();

        // --- Validation Logic (server requirement) ---
        if (string.IsNullOrWhiteSpace(playerName) || playerName.Length < 3)
        {
            // Set error text and DO NOT proceed
            if (nameErrorText) nameErrorText.text = "Name must be at least 3 characters.";
            return; // <-- CRITICAL: Stop execution here
        }

        // Validation passed: Save the name and proceed
        PlayerPrefs.SetString(PlayerNameKey, playerName);
        PlayerPrefs.Save();

        nameInputPanel.SetActive(false);
        ShowLeaderboard();
    }

    private void ShowLeaderboard()
    {
        leaderboardPanel.SetActive(true);
        OnRefresh(); // Automatically load scores when the panel appears
    }

    private void OnSubmitScore()
    {
        if (_isSubmittingOrRefreshing) return; // Prevent double-clicks

        int currentScore = SecureScoreManager.GetScore();

        // If this is the first time playing, lastSubmitted is -1. PlayerPrefs.GetInt provides a default value.
        int lastSubmitted = PlayerPrefs.GetInt(LastSubmittedScoreKey, -1);

        if (currentScore > lastSubmitted)
        {
            StartCoroutine(SubmitScoreCoroutine(currentScore));
        }
        else
        {
            statusText.text = "Your score hasn't improved. Nothing to submit.";
            Debug.Log("Submission skipped: Score is not higher than the last submitted one.");
        }
    }

    private void OnRefresh()
    {
        if (_isSubmittingOrRefreshing) return; // Prevent double-clicks
        StartCoroutine(GetLeaderboardCoroutine());
    }

    private void ShowErrorPanel(string message)
    {
        leaderboardPanel.SetActive(false);
        nameInputPanel.SetActive(false);
        errorPanel.SetActive(true);
        errorText.text = $"Network Error:\n{message}";
    }

    private void CloseErrorPanel()
    {
        errorPanel.SetActive(false);
        // Return to the correct panel
        if (PlayerPrefs.HasKey(PlayerNameKey))
        {
            leaderboardPanel.SetActive(true);
        }
        else
        {
            nameInputPanel.SetActive(true);
        }
    }


    // ------------------------------------------------------------------
    // COROUTINES
    // ------------------------------------------------------------------

    // COROUTINE: Get the leaderboard from the server
    IEnumerator GetLeaderboardCoroutine()
    {
        _isSubmittingOrRefreshing = true;
        SetUIInteractable(false, "Loading...");
        ClearLeaderboardUI();

        using (UnityWebRequest www = UnityWebRequest.Get($"{ServerUrl}/get"))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                ShowErrorPanel(www.error);
                statusText.text = "Failed to load scores.";
            }
            else
            {
                // JsonUtility cannot parse a top-level array: wrap it in an object
                string jsonWrapper = $"{{\"entries\":{www.downloadHandler.text}}}";

                // JsonUtility needs a serializable class that it can map the JSON into.
                LeaderboardList leaderboard = null;
                try
                {
                    leaderboard = JsonUtility.FromJson<LeaderboardList>(jsonWrapper);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Leaderboard response could not be read: {e.Message}");
                }

                if (leaderboard == null || leaderboard.entries == null)
                {
                    ShowErrorPanel("Invalid response from the server.");
                    statusText.text = "Failed to load scores.";
                }
                else if (leaderboard.entries.Length == 0)
                {
                    statusText.text = "Leaderboard is empty. Be the first!";
                }
                else
                {
                    statusText.text = ""; // Clear loading message
                    for (int i = 0; i < leaderboard.entries.Length; i++)
                    {
                        InstantiateLeaderboardEntry(leaderboard.entries[i], i + 1);
                    }
                }
            }
        }
        SetUIInteractable(true);
        _isSubmittingOrRefreshing = false;
    }

    // COROUTINE: Submit a new score to the server
    IEnumerator SubmitScoreCoroutine(int scoreToSubmit)
    {
        _isSubmittingOrRefreshing = true;
        SetUIInteractable(false, "Submitting score...");

        string playerName = PlayerPrefs.GetString(PlayerNameKey);
        string signature = GenerateSignature(playerName, scoreToSubmit);

        // DEBUGGING: Log the data that is about to be sent
        Debug.Log($"Submitting score. Name: '{playerName}', Score: {scoreToSubmit}, Signature: '{signature}'");

        // Use WWWForm so the data is sent as application/x-www-form-urlencoded
        WWWForm form = new WWWForm();
        form.AddField("name", playerName);
        form.AddField("score", scoreToSubmit);
        form.AddField("signature", signature);

        using (UnityWebRequest www = UnityWebRequest.Post($"{ServerUrl}/submit", form))
        {
            // The form data is automatically encoded and the Content-Type is correctly set.
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Submission failed! Error: {www.error}. Server Response: {www.downloadHandler.text}");

                ShowErrorPanel(www.error);
                statusText.text = "Submission failed.";
                SetUIInteractable(true);
                _isSubmittingOrRefreshing = false;
            }
            else
            {
                Debug.Log($"Submission successful! Server Response: {www.downloadHandler.text}");

                PlayerPrefs.SetInt(LastSubmittedScoreKey, scoreToSubmit);
                PlayerPrefs.Save();
                statusText.text = "Score submitted successfully! Refreshing...";

                // Automatically refresh the leaderboard after a successful submission
                yield return new WaitForSeconds(2f);
                _isSubmittingOrRefreshing = false;
                OnRefresh();
            }
        }
    }

    // ------------------------------------------------------------------
    // HELPERS
    // ------------------------------------------------------------------

    private void SetUIInteractable(bool interactable, string status = "")
    {
        submitScoreButton.interactable = interactable;
        refreshButton.interactable = interactable;
        if (!interactable || status != "") statusText.text = status;

        // Also check the score outside of the coroutine to prevent re-submission of same score
        if (interactable)
        {
            int currentScore = SecureScoreManager.GetScore();
            int lastSubmitted = PlayerPrefs.GetInt(LastSubmittedScoreKey, -1);

            if (currentScore <= lastSubmitted)
            {
                submitScoreButton.interactable = false;
                if (string.IsNullOrEmpty(statusText.text))
                {
                    statusText.text = "Your best score is already submitted.";
                }
            }
        }
    }

    private void ClearLeaderboardUI()
    {
        foreach (GameObject entry in _instantiatedEntries)
        {
            Destroy(entry);
        }
        _instantiatedEntries.Clear();
    }

    private void InstantiateLeaderboardEntry(LeaderboardEntryData data, int rank)
    {
        GameObject entry = Instantiate(scoreEntryPrefab, scoreEntryContainer);
        TextMeshProUGUI text = entry.GetComponentInChildren<TextMeshProUGUI>();

        if (text != null)
        {
            text.text = $"{rank}.  {data.name}  -  {data.score}";
        }
        else
        {
            Debug.LogError("The scoreEntryPrefab does not have a TextMeshProUGUI component in its children!", entry);
        }
        _instantiatedEntries.Add(entry);
    }

    // GENERATE SIGNATURE (CRITICAL - must match server exactly)
    private string GenerateSignature(string name, int score)
    {
        // The signature is a SHA256 hash of: SecretKey + name + score
        string dataToHash = SecretKey + name + score.ToString();

        using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
        {
            byte[] bytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(dataToHash));

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
