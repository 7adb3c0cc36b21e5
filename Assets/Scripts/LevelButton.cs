/*
 * Sets up one level-select button with a title and a locked state; on click it stores the chosen
 * index in PlayerPrefs under LevelToLoad, fades a cover image in if one is assigned, then loads
 * SampleScene asynchronously and activates it once loading reaches its ready point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System.Collections;

public class LevelButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private GameObject lockIcon;

    [SerializeField] private Image fadeImage;

    private int levelIndex;
    private bool isLoading = false;

    public void Setup(int index, string storyTitle, bool isUnlocked)
    {
        levelIndex = index;
        levelText.text = storyTitle;
        button.interactable = isUnlocked;

        if (lockIcon != null)
            lockIcon.SetActive(!isUnlocked);

        // Clearing listeners first lets Setup run again without stacking duplicate click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        // isLoading is never reset, so each button starts at most one load.
        if (isLoading) return;
        isLoading = true;

        PlayerPrefs.SetInt("LevelToLoad", levelIndex);

        StartCoroutine(LoadSceneAsyncWithFade("SampleScene"));
    }

    IEnumerator LoadSceneAsyncWithFade(string sceneName)
    {
        if (fadeImage != null)
        {
            yield return StartCoroutine(Fade(0f, 1f, 0.5f));
        }

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        asyncLoad.allowSceneActivation = false;

        // While activation is held back, progress stops at 0.9, so this waits for that ready point
        // rather than for 1.
        while (asyncLoad.progress < 0.9f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        asyncLoad.allowSceneActivation = true;
    }

    IEnumerator Fade(float from, float to, float duration)
    {
        float t = 0f;
        Color c = fadeImage.color;

        while (t < duration)
        {
            t += Time.deltaTime;
            float a = Mathf.Lerp(from, to, t / duration);
            c.a = a;
            fadeImage.color = c;
            yield return null;
        }
        c.a = to;
        fadeImage.color = c;
    }
}
