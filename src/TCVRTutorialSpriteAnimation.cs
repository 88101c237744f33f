/*
 * Cycles the Image's sprite through sprites every 0.08 s, wrapping to the first, and ties the
 * Image's visibility to this component's enabled state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任意の秒数置きにスプライトを切り替えて
/// アニメーションしているように見せる
/// </summary>
public class TCVRTutorialSpriteAnimation : MonoBehaviour
{
    [SerializeField]
    Sprite[] sprites = null;
    float interval = 0.08f;

    Image img;
    float spentTime;
    int currentNum;

    private void Awake()
    {
        img = GetComponent<Image>();
    }

    void Update()
    {
        if (!img.enabled)
        {
            img.enabled = true;
        }

        spentTime += Time.deltaTime;
        // The first switch shows index 1, not 0; with three sprites the order is 1, 2, 0, 1.
        // Resetting spentTime to 0 drops any overshoot.
        if (interval <= spentTime)
        {
            spentTime = 0f;
            currentNum++;

            if (sprites.Length <= currentNum)
            {
                currentNum = 0;
            }

            img.sprite = sprites[currentNum];
        }
    }

    private void OnDisable()
    {
        img.enabled = false;
    }

    private void OnEnable()
    {
        img.enabled = true;
    }
}
