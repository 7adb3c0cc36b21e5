using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{
    public GameObject pausePanel; // Assign the Pause Panel in the Inspector
    public Button resumeButton;   // Assign the Resume Button in the Inspector
    private bool isPaused = false;

    private void Start()
    {
        // Ensure the pause panel is hidden at the start of the game
        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }

        // Attach the ResumeGame method to the button's onClick event
        if (resumeButton != null)
        {
            resumeButton.onClick.AddListener(ResumeGame);
        }
    }

    public void Pausee()
    {
        // Slow the time scale almost to a stop to pause the game
        Time.timeScale = 0.01f;
        if (pausePanel != null)
        {
            pausePanel.SetActive(true);
        }
        isPaused = true;
    }

    public void ResumeGame()
    {
        // Set the time scale back to 1 to resume the game
        Time.timeScale = 1f;
        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }
        isPaused = false;
    }
}
