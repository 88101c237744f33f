/*
 * Draws a full-screen colour overlay that fades in, fires a callback at its peak, then fades out,
 * which hides a position change. The lazily created singleton holds one white 1x1 texture, which
 * OnGUI tints with currentColor while the Blinking coroutine animates it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TCVRBlink : MonoBehaviour
{
    private static TCVRBlink instance = null;

    public static TCVRBlink Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access if no instance exists yet.
                GameObject gameObject = new GameObject("TCVRBlink");
                instance = gameObject.AddComponent<TCVRBlink>();
            }
            return instance;
        }
    }

    private Texture2D texture;
    private Color currentColor;

    private void Awake()
    {
        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, Color.white);
        texture.Apply();
    }

    private void OnGUI()
    {
        // Skips drawing while fully transparent, which is the state after each blink ends.
        if (currentColor.a != 0)
        {
            GUI.color = currentColor;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
        }
    }

    public void Blink(float startTime, float endTime, Color blinkColor, UnityAction onBlinked, UnityAction onComplete = null)
    {
        StartCoroutine(Blinking(startTime, endTime, blinkColor, onBlinked, onComplete));
    }

    private IEnumerator Blinking(float startTime, float endTime, Color blinkColor, UnityAction onBlinked, UnityAction onComplete)
    {
        Color from = blinkColor;
        Color to = blinkColor;
        from.a = 0.0f;

        float time = 0;
        // A zero or negative startTime skips the fade-in; the peak uses blinkColor's own alpha,
        // not 1.
        while (0 < startTime && time < startTime)
        {
            time += Time.deltaTime;
            currentColor = Color.Lerp(from, to, time / startTime);
            yield return 0;
        }

        if (onBlinked != null)
        {
            onBlinked.Invoke();
        }

        time = 0;
        while (0 < endTime && time < endTime)
        {
            time += Time.deltaTime;
            currentColor = Color.Lerp(to, from, time / endTime);
            yield return 0;
        }

        // Forces alpha back to 0 so the overlay stops drawing.
        currentColor = from;
        if (onComplete != null)
        {
            onComplete.Invoke();
        }
    }
}
