/*
 * Plays the ending sequence. ShowEnding activates the panel and starts a coroutine that prints the
 * placed sentences one at a time, pauses, types the story's final reveal text character by
 * character, then shows the restart button. Awake stores the static Instance and hides the panel,
 * so nothing appears until ShowEnding runs. The restart handler passes control to
 * GloomTowerManager.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndingScreen : MonoBehaviour
{
    public static EndingScreen Instance;

    [Header("UI Elements")]
    public GameObject endingPanel;
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI revealText;
    public Button restartButton;

    void Awake()
    {
        Instance = this;
        if (endingPanel != null)
            endingPanel.SetActive(false);
    }

    public void ShowEnding(StoryData story, System.Collections.Generic.List<string> placedSentences)
    {
        if (endingPanel != null)
            endingPanel.SetActive(true);

        StartCoroutine(RevealCoroutine(story, placedSentences));
    }

    IEnumerator RevealCoroutine(StoryData story, System.Collections.Generic.List<string> sentences)
    {
        // Delay before starting
        yield return new WaitForSeconds(0.5f);

        // Reveal sentences progressively
        string fullText = "";
        for (int i = 0; i < sentences.Count; i++)
        {
            fullText += sentences[i] + "\n";
            // Odd indices close a pair, so a blank line follows sentences 1, 3, 5 and so on; four
            // sentences form two paragraphs.
            if (i % 2 == 1) fullText += "\n"; // Paragraph break every 2 sentences

            if (storyText != null)
                storyText.text = fullText;

            yield return new WaitForSeconds(0.7f);
        }

        // Long pause before final reveal
        yield return new WaitForSeconds(2f);

        // Typewriter effect for final text
        if (revealText != null)
        {
            revealText.gameObject.SetActive(true);
            // Waiting on the nested coroutine keeps the restart button hidden until the last
            // character has been typed.
            yield return StartCoroutine(TypewriterEffect(story.finalRevealText));
        }

        // Show restart button
        yield return new WaitForSeconds(1f);
        if (restartButton != null)
            restartButton.gameObject.SetActive(true);
    }

    IEnumerator TypewriterEffect(string text)
    {
        if (revealText == null) yield break;

        revealText.text = "";
        foreach (char letter in text)
        {
            revealText.text += letter;
            // At 0.03 s per character, a 100-character reveal takes about 3 seconds.
            yield return new WaitForSeconds(0.03f);
        }
    }

    public void OnRestartClicked()
    {
        GloomTowerManager.Instance?.RestartLevel();
    }
}
