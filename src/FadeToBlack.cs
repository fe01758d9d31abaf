/*
 * Drives a full-screen black RawImage. It starts opaque, and 2.5 s after Start it hides the text
 * and fades to clear. EndGame fades back to black half a second before its delay ends, then shows
 * "The End" and quits three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FadeToBlack : MonoBehaviour
{
    public float Speed;
    [SerializeField]
    private TextMeshProUGUI text;
    RawImage image;

    void Awake()
    {
        image = GetComponent<RawImage>();
        image.color = Color.black;
    }

    private void Start()
    {
        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine()
    {
        yield return new WaitForSeconds(2.5f);
        text.gameObject.SetActive(false);
        UnFade();
    }

    public void EndGame(float delay)
    {
        Invoke("EndGameGame", delay);
        Fade(delay - .5f);
    }

    void EndGameGame()
    {
        text.text = "The End";
        text.gameObject.SetActive(true);
        Invoke("Quit", 3f);
    }

    void Quit()
    {
        Application.Quit();
    }

    public void Fade(float delay = 0f)
    {
        StartCoroutine(FadeRoutine(delay));
    }

    IEnumerator FadeRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Alpha rises by Speed × deltaTime each frame, so Speed 1 takes about 0.9 s, then snaps
        // fully opaque.
        while (image.color.a < .9f)
        {
            yield return new WaitForEndOfFrame();

            image.color = new Color(0, 0, 0, image.color.a + Speed * Time.deltaTime);
        }
        image.color = Color.black;
    }

    public void UnFade()
    {
        StartCoroutine(UnFadeRoutine());
    }

    IEnumerator UnFadeRoutine()
    {
        // Mirrors the fade-in, stopping below 0.1 and snapping to fully clear.
        while (image.color.a > .1f)
        {
            yield return new WaitForEndOfFrame();
            image.color = new Color(0, 0, 0, image.color.a - Speed * Time.deltaTime);
        }
        image.color = new Color(0, 0, 0, 0);
    }
}
