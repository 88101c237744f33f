/*
 * Tints the whole screen through OnGUI from a singleton created on first access. FadeOut and
 * FadeIn start a coroutine that moves currentColor between the given color and its transparent
 * copy over the given seconds, then calls the optional callback.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面全体を単色でフェードする
/// </summary>
public class ScreenFadeManager : MonoBehaviour
{
    public delegate void OnComplete();

    private static ScreenFadeManager instance = null;

    public static ScreenFadeManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject("ScreenFadeManager");
                instance = gameObject.AddComponent<ScreenFadeManager>();
            }
            return instance;
        }
    }

    private Texture2D texture;
    private Color currentColor;

    private void Awake()
    {
        // A white pixel tinted by GUI.color lets currentColor alone set the shade.
        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, Color.white);
        texture.Apply();
    }

    private void OnGUI()
    {
        if (currentColor.a != 0)
        {
            GUI.color = currentColor;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
        }
    }

    /// <summary>
    /// 透明から指定色へ
    /// </summary>
    public void FadeOut(float time, Color color, OnComplete onComplete)
    {
        Color from = color;
        from.a = 0.0f;
        StartCoroutine(Fading(time, from, color, onComplete));
    }

    /// <summary>
    /// 指定色から透明へ
    /// </summary>
    public void FadeIn(float time, Color color, OnComplete onComplete)
    {
        Color to = color;
        to.a = 0.0f;
        StartCoroutine(Fading(time, color, to, onComplete));
    }

    private IEnumerator Fading(float time, Color from, Color to, OnComplete onComplete)
    {
        float t = 0;
        currentColor = from;
        // With time 0.5 and frames of 0.1 s, t runs 0.1 to 0.5; a last step past 1 is clamped by
        // Color.Lerp, and the line after the loop sets the exact end. A time of 0 or less skips
        // the loop and completes in the same call.
        while (t < time)
        {
            yield return 0;
            t += Time.deltaTime;
            currentColor = Color.Lerp(from, to, t / time);
        }

        currentColor = to;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
