/*
 * Fades the Image on the same object from its current alpha to fully transparent over fadeDuration
 * seconds, starting as soon as the object starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Fadeout : MonoBehaviour
{
    public float fadeDuration = 1.5f;
    private Image img;

    void Start()
    {
        img = GetComponent<Image>();
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        Color c = img.color;

        float startAlpha = c.a;

        for (float t = 0; t < fadeDuration; t += Time.deltaTime)
        {
            float a = t / fadeDuration;
            c.a = Mathf.Lerp(startAlpha, 0f, a);
            img.color = c;
            yield return null;
        }

        // Pins alpha at exactly zero, because the loop exits before t covers the full duration;
        // with fadeDuration at or below zero the loop never runs and this alone applies.
        c.a = 0f;
        img.color = c;
    }
}
