/*
 * Loads a scene by name asynchronously, showing an optional loading panel and progress bar;
 * activation is held until loading reaches 0.9, then the bar is set full and the scene switches
 * half a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 
using UnityEngine.UI;
using System.Collections;

public class SceneLoader : MonoBehaviour
{
    [Header("Optional: Loading UI")]
    public GameObject loadingPanel;
    public Slider progressBar;

    public void LoadSceneAsyncByName(string sceneName)
    {
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    IEnumerator LoadSceneAsync(string sceneName)
    {
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }

        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);

        operation.allowSceneActivation = false;

        while (operation.progress < 0.9f)
        {
            if (progressBar != null)
            {
                // The bar receives raw progress, so it climbs only to about 0.9 before it is set
                // to 1 below.
                progressBar.value = operation.progress;
            }
            yield return null; 
        }

        if (progressBar != null)
        {
            progressBar.value = 1f;
        }

        yield return new WaitForSeconds(0.5f);

        operation.allowSceneActivation = true;
    }
}
