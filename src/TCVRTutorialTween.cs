/*
 * Drives the tutorial's DOTween animations: the shared panel, the tips view, the bobbing help tip,
 * the clear effect, arrows and mission-start text. The tutorial and tips panels animate the same
 * CanvasGroup with different poses. Their optional callbacks fire when the 0.5 s scale tween ends,
 * and TCVRTutorial advances its flow at that point. ShowClearEffect reports back only after its
 * full fade. The help tweens share helpTips as their id, so they can be killed together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// TCVRTutorialの演出を管理する
/// </summary>
public class TCVRTutorialTween : MonoBehaviour
{
    [SerializeField]
    CanvasGroup tutorialGroup = null;
    [SerializeField]
    Image helpTips = null;
    [SerializeField]
    ParticleSystem clearEffect = null;
    [SerializeField]
    SpriteRenderer clearSriteRenderer = null;
    [SerializeField]
    Sprite clearSprite = null;
    [SerializeField]
    Sprite okSprite = null;
    [SerializeField]
    RectTransform empArrwos_R = null;
    [SerializeField]
    RectTransform empArrwos_L = null;
    [SerializeField]
    Transform exitSprite = null;
    [SerializeField]
    Image missionStart = null;

    Vector3 helpTipsInitPosition;

    void Awake()
    {
        // Rest position for the help tip, restored by ShowHelp(false) after its relative bobbing.
        helpTipsInitPosition = helpTips.transform.localPosition;
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// チュートリアルパネルの演出
    /// </summary>
    /// <param name="isShow">表示状態か</param>
    /// <param name="callback">処理後のコールバック</param>
    public void ShowTutorialPanel(bool isShow, UnityAction callback = null)
    {
        Vector3 endScale;
        float endAlpha;
        float alphaDuration;
        if (isShow)
        {
            // Showing starts from a depth scale of 0.9 with rotation reset, then grows to 1 while
            // alpha reaches 1 over 0.5 s; hiding runs the reverse.
            tutorialGroup.transform.localScale = new Vector3(1f, 1f, 0.9f);
            tutorialGroup.transform.localEulerAngles = Vector3.zero;
            endScale = Vector3.one;
            endAlpha = 1;
            alphaDuration = 0.5f;
        }
        else
        {
            tutorialGroup.transform.localScale = Vector3.one;
            tutorialGroup.transform.localEulerAngles = Vector3.zero;
            endScale = new Vector3(1f, 1f, 0.9f);
            endAlpha = 0;
            alphaDuration = 0.5f;
        }

        // The callback is tied to the scale tween; the alpha tween runs separately with its own
        // duration.
        tutorialGroup.transform
            .DOScale(endScale, 0.5f)
            .SetEase(Ease.OutExpo)
            .OnComplete(() =>
            {
                if (callback != null) callback();
            });

        DOTween.To(
            () => tutorialGroup.alpha,
            alpha => tutorialGroup.alpha = alpha,
            endAlpha,
            alphaDuration);
    }

    /// <summary>
    /// ヒントパネルの演出
    /// </summary>
    /// <param name="isShow">表示状態か</param>
    /// <param name="callback">処理後のコールバック</param>
    public void ShowTipsPanel(bool isShow, UnityAction callback = null)
    {
        Vector3 endScale;
        float endAlpha;
        float alphaDuration;
        if (isShow)
        {
            // The tips view reuses the tutorial panel tilted 60 degrees about x and scaled between
            // 0.5 and 0.6; on hide the alpha fades in 0.25 s, so the panel is invisible before the
            // 0.5 s callback runs.
            tutorialGroup.transform.localEulerAngles =
                new Vector3(60f, 0f, 0f);
            tutorialGroup.transform.localScale =
                new Vector3(0.5f, 0.5f, 0.05f);
            endScale = new Vector3(0.6f, 0.6f, 0.05f);
            endAlpha = 1f;
            alphaDuration = 0.5f;
        }
        else
        {
            tutorialGroup.transform.localEulerAngles =
                new Vector3(60f, 0f, 0f);
            tutorialGroup.transform.localScale =
                new Vector3(0.6f, 0.6f, 0.05f);
            endScale = new Vector3(0.5f, 0.5f, 0.05f);
            endAlpha = 0f;
            alphaDuration = 0.25f;
        }
        tutorialGroup.transform
            .DOScale(endScale, 0.5f)
            .SetEase(Ease.OutExpo)
            .OnComplete(() =>
            {
                if (callback != null) callback();
            });

        DOTween.To(
                   () => tutorialGroup.alpha,
                   alpha => tutorialGroup.alpha = alpha,
                   endAlpha,
                   alphaDuration);
    }

    /// <summary>
    /// ヘルプパネルの演出
    /// </summary>
    /// <param name="isShow">表示状態</param>
    public void ShowHelp(bool isShow)
    {
        helpTips.enabled = isShow;
        if (isShow)
        {
            // Each show records the current position as the rest position, then loops alpha
            // between 1 and 0.5 and moves down 25 units and back, both yoyo without end.
            helpTipsInitPosition = helpTips.transform.localPosition;
            helpTips.color = Color.white;
            DOTween.ToAlpha(() => helpTips.color,
                        color => helpTips.color = color,
                        0.5f, 1.0f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetId(helpTips);
            helpTips.transform
                    .DOLocalMoveY(-25f, 0.5f)
                    .SetRelative()
                    .SetEase(Ease.InOutCirc)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetId(helpTips);
        }
        else
        {
            // Restores the position before killing every tween with the helpTips id; disabling the
            // Image hides whatever alpha was reached.
            helpTips.transform.localPosition = helpTipsInitPosition;
            DOTween.Kill(helpTips);
        }
    }

    /// <summary>
    /// クリアエフェクトの演出
    /// </summary>
    /// <param name="target">かけるオブジェクト</param>
    /// <param name="isClear">trueなら成功演出，falseならOK演出</param>
    /// <param name="callback">処理後のコールバック</param>
    public void ShowClearEffect(Transform target, bool isClear, UnityAction callback = null)
    {
        // Places the particles and sprite at the target and turns the sprite toward the player's
        // head. The sprite fades in over 0.1 s, holds 1.5 s and fades out over 0.25 s before the
        // callback, about 1.85 s in all.
        clearEffect.transform.position = target.position;
        clearEffect.Play();

        if(isClear)
        {
            clearSriteRenderer.sprite = clearSprite;
        }
        else
        {
            clearSriteRenderer.sprite = okSprite;
        }
        clearSriteRenderer.transform.position = target.position;
        clearSriteRenderer.transform.LookAt(TCVRBehaviour.Instance.playerHead.position);
        DOTween.ToAlpha(() => clearSriteRenderer.color,
                        color => clearSriteRenderer.color = color,
                        1.0f, 0.1f)
                .OnComplete(() =>
                {
                    DOTween.ToAlpha(() => clearSriteRenderer.color,
                        color => clearSriteRenderer.color = color,
                        0f, 0.25f)
                        .SetDelay(1.5f)
                        .OnComplete(() =>
                        {
                            if(callback!=null)
                            callback();
                        });
                });
 
    }

    /// <summary>
    /// 強調矢印の演出
    /// </summary>
    public void StartMoveEmphasisArrows()
    {
        // Relative moves with Restart loops snap back to the start each second, giving a repeating
        // elastic nudge of -5 units on the R arrow and +5 on the L arrow along local x.
        empArrwos_R.DOLocalMoveX(-5f, 1)
            .SetRelative()
            .SetEase(Ease.OutElastic)
            .SetLoops(-1, LoopType.Restart);

        empArrwos_L.DOLocalMoveX(5f, 1)
                .SetRelative()
                .SetEase(Ease.OutElastic)
                .SetLoops(-1, LoopType.Restart);
    }

    public void StartMoveEmphasisExit()
    {
        // The same restart-looped elastic nudge, 0.03 units down, for the exit marker;
        // TCVRTutorial starts it after the return teleport.
        exitSprite.DOLocalMoveY(-0.03f, 1)
        .SetRelative()
        .SetEase(Ease.OutElastic)
        .SetLoops(-1, LoopType.Restart);
    }

    /// <summary>
    /// ミッションスタートテキストを演出
    /// </summary>
    public void ShowMissionStartText()
    {
        // Resets scale and alpha on each call, then fades in over 0.1 s, holds 1.5 s and fades out
        // over 0.25 s, while the scale grows to 1.1 in 0.5 s.
        missionStart.transform.localScale = Vector3.one;
        missionStart.color = new Color(1f, 1f, 1f, 0);
        DOTween.ToAlpha(() => missionStart.color,
                        color => missionStart.color = color,
                        1.0f, 0.1f)
                .OnComplete(() =>
                {
                    DOTween.ToAlpha(() => missionStart.color,
                        color => missionStart.color = color,
                        0f, 0.25f)
                        .SetDelay(1.5f);
                });
        missionStart.transform
            .DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f)
            .SetEase(Ease.OutExpo);
    }
}
