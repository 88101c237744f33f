/*
 * Animates two bars, top and under, by tweening their local Y positions to cover and uncover the
 * view like eyelids. Close snaps them to ±120 and Open to ±750. FadeIn tweens from the Close
 * positions to the Open positions, FadeOut does the reverse, and Blink yoyos between positions.
 * WakeUpBlink chains these steps: close, a 2-second wait, two partial blinks and a 5-second open.
 * Instance finds the scene object on first access and caches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class BlinkFadeManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Instance access that finds an object in the scene; Instance returns null
    /// while none exists.
    /// </summary>
    private static BlinkFadeManager instance;

    [SerializeField] private RectTransform top;
    [SerializeField] private RectTransform under;

    public static BlinkFadeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BlinkFadeManager>();
            }
            return instance;
        }
    }

    private void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Always restarts from the Close positions, so a call made mid-animation jumps back first; the
    /// callback fires when the under bar's tween ends, and both bars use the same duration.
    /// </summary>
    public void FadeIn(float time, UnityAction callback = null)
    {
        top.localPosition = new Vector3(0, 120, 0);
        under.localPosition = new Vector3(0, -120, 0);
        top.DOLocalMoveY(750, time);
        under.DOLocalMoveY(-750, time).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Mirror of FadeIn: it restarts from the Open positions and tweens to the Close positions.
    /// </summary>
    public void FadeOut(float time, UnityAction callback = null)
    {
        top.localPosition = new Vector3(0, 750, 0);
        under.localPosition = new Vector3(0, -750, 0);
        top.DOLocalMoveY(120, time);
        under.DOLocalMoveY(-120, time).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void Open()
    {
        top.localPosition = new Vector3(0, 750, 0);
        under.localPosition = new Vector3(0, -750, 0);
    }

    public void Close()
    {
        top.localPosition = new Vector3(0, 120, 0);
        under.localPosition = new Vector3(0, -120, 0);
    }

    /// <summary>
    /// With wakeUpEffect the bars start at ±120 and open only to ±300 with OutQuart; otherwise they
    /// start at ±750 and close to ±180. Yoyo loops alternate direction, so a blinkCount of 2 goes
    /// out and back to the start, and the callback fires after the last loop.
    /// </summary>
    public void Blink(float time, int blinkCount, bool wakeUpEffect, UnityAction callback = null)
    {
        if (wakeUpEffect)
        {
            top.localPosition = new Vector3(0, 120, 0);
            under.localPosition = new Vector3(0, -120, 0);
            top.DOLocalMoveY(300, time).SetLoops(blinkCount, LoopType.Yoyo).SetEase(Ease.OutQuart);
            under.DOLocalMoveY(-300, time).SetLoops(blinkCount, LoopType.Yoyo).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            top.localPosition = new Vector3(0, 750, 0);
            under.localPosition = new Vector3(0, -750, 0);
            top.DOLocalMoveY(180, time).SetLoops(blinkCount, LoopType.Yoyo);
            under.DOLocalMoveY(-180, time).SetLoops(blinkCount, LoopType.Yoyo).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// Blink(1, 2, true) opens the bars partway and closes them again over 2 seconds, then FadeIn
    /// opens them fully over 5; callback is invoked directly, so it must not be null.
    /// </summary>
    public void WakeUpBlink(UnityAction callback)
    {
        Close();

        WaitTime(2, () => {

            Blink(1, 2, true, () => {

                FadeIn(5, () =>{
                    callback();
                });
            });
        });

    }

    /// <summary>
    /// The coroutine runs on this component, so it stops if the GameObject is deactivated before
    /// the delay ends.
    /// </summary>
    private void WaitTime (float time, UnityAction callback)
    {
        StartCoroutine(WaitTimeCoroutine(time, callback));
    }

    private IEnumerator WaitTimeCoroutine (float time, UnityAction callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }
}
