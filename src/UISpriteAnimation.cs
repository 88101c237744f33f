/*
 * Cycles an Image through an array of sprites, one frame per fixed interval. Start chooses whether
 * playback runs at once and sets the starting index. Update accumulates frame time and swaps
 * sprites. Play restarts a stopped run and may register a callback, which fires when a non-looping
 * run passes its last frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpriteAnimation : MonoBehaviour
{
    public Sprite[] m_Sprites;

    public float m_Interval = 0.8f;
    public int m_StartNum;
    public bool m_Loop = true;
    public bool m_PlayOnAwake = true;

    private Image m_Img;
    private float m_SpentTime;
    private int m_CurrentNum;

    [SerializeField()]
    private bool m_IsDone = false;
    private Action m_Callback;

    private void Start()
    {
        m_IsDone = !m_PlayOnAwake;

        m_Img = GetComponent<Image>();

        // An out-of-range start index is ignored, leaving index 0. No sprite is set here, so the
        // first change shows index m_StartNum + 1.
        if (m_StartNum < m_Sprites.Length)
        {
            m_CurrentNum = m_StartNum;
        }
    }

    private void Update()
    {
        if (m_IsDone)
        {
            return;
        }

        m_SpentTime += Time.deltaTime;

        if (m_Interval <= m_SpentTime)
        {
            //経過時間をリセット
            m_SpentTime = 0.0f;

            m_CurrentNum++;

            // With 3 sprites and looping off, the index goes 1, 2, then 3 wraps here. The last
            // sprite stays shown and the index parks at -1, so a later Play first shows index 0.
            if (m_Sprites.Length <= m_CurrentNum)
            {
                m_CurrentNum = 0;

                if (!m_Loop)
                {
                    // 再生し直すと最初のスプライトから表示する
                    m_CurrentNum = -1;
                    m_IsDone = true;
                    if (m_Callback != null)
                    {
                        m_Callback();
                    }
                    return;
                }
            }

            m_Img.sprite = m_Sprites[m_CurrentNum];
        }
    }

    public void Play(Action callback = null)
    {
        Debug.Log("アクティブセルフ : " + gameObject.activeSelf);
        // Passing null keeps the previously registered callback.
        if (callback != null)
        {
            m_Callback = callback;
        }
        m_IsDone = false;
    }

    /// <summary>
    /// スプライトの名前順に並び替え。
    /// </summary>
    private Sprite[] Sort(Sprite[] sprites)
    {
        // スプライトの名前リストを整列する
        List<string> spriteNames = new List<string>();

        foreach (Sprite s in sprites)
        {
            spriteNames.Add(s.name);
        }
        spriteNames.Sort();

        // スプライトの名前リストを利用してスプライトの配列を整列する
        List<Sprite> sortedSprites = new List<Sprite>();
        for (int i = 0; i < sprites.Length; ++i)
        {
            string spriteName = spriteNames[i];

            foreach (Sprite s in sprites)
            {
                if (s.name == spriteName)
                {
                    sortedSprites.Add(s);
                }
            }
        }

        return sortedSprites.ToArray();
    }
}
