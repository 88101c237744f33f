/*
 * Drives the alarm scene. PlayStart fades out and plays the configured intro timeline. A call to
 * EndTimeline then starts a countdown of the configured alarm time, which Update runs each frame.
 * At zero the scene fades out, the actor moves to the wake-up spot and a snooze timeline plays,
 * after which Update holds the actor there every frame. Button handlers reload this scene, return
 * to the title scene or fade the menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Class "VGElfAlerm" インタラクション挙動を操作します。
public class VGElfAlerm : MonoBehaviour
{
    [SerializeField] private Transform player;      // Keep reference to the player.
    [SerializeField] private Camera playerCamera;
    [SerializeField] private CanvasGroup menuCanvasGroup;
    [SerializeField] private CanvasGroup[] menuItems;
    [SerializeField] private Light actorLight;              // 主光源
    [SerializeField] private Transform actor;
    [SerializeField] private PlayableDirector[] timelines;          // 再生タイムラインリスト
    [SerializeField] private PlayableDirector[] snoozeTimelines;    // ねぞう再生シーン
    [SerializeField] private PlayableDirector[] wakeupTimelines;    // 寝坊再生シーン
    [SerializeField] private Transform wakeupPosition;          // 起床位置
    [SerializeField] private Transform playerStandPosition;     // 立っている位置
    private Animator actorAnimator;
    private UnityChanLipSync lipSync;
    private bool isPlayAlermCount = false;
    private float wakeUpDuration = 0;
    
    private float snoozeTimer = 0;
    private int snoozeCount = 0;

    private bool isSnooze = false;

    private float reactionCoolTime = 0;
    private float targetReactionCoolTime = 0;

    private void Awake()
    {
    }

    private void Start()
    {
        BlinkFadeManager.Instance.FadeIn(2, () =>
        {
            // Raycast input is switched on only once the 2-second opening fade-in completes.
            VRBaseRaycaster.Instance.raycastEnabled = true;
        });
        
        // Copied once here and decremented by Update; Wakeup reads the config value, which this
        // countdown leaves unchanged.
        wakeUpDuration = GlobalConfig.Config.alermTimer;
        actorAnimator = actor.GetComponent<Animator>();
        lipSync = actor.GetComponent<UnityChanLipSync>();

    }
   
    private void Update()
    {
        if (isPlayAlermCount)
        {
            // The countdown can dip below zero by up to one frame. With a 5-second timer the fade
            // starts about 5 seconds after EndTimeline.
            if (wakeUpDuration > 0)
            {
                wakeUpDuration -= Time.deltaTime;
            }
            else if (wakeUpDuration <= 0)
            {
                // Cleared first so the fade-out starts only once. Until its callback sets
                // isSnooze, Update does nothing.
                isPlayAlermCount = false;
                BlinkFadeManager.Instance.FadeOut(3, () =>
                {
                    actor.transform.position = wakeupPosition.position;
                    actor.transform.rotation = wakeupPosition.rotation;
                    BlinkFadeManager.Instance.FadeIn(2, null);
                    PlayWakeUp(0);
                    actorAnimator.SetTrigger("WAKEUP");
                    actorAnimator.SetInteger("EMOTION",0);
                    isSnooze = true;
                });
            }
        }
        else if (isSnooze)
        {
            // Re-applied every frame, overriding any other movement of the actor during this
            // phase.
            actor.transform.position = wakeupPosition.position;
            actor.transform.rotation = wakeupPosition.rotation;
        }
    }

    /// <summary>
    /// 寝坊再生。
    /// </summary>
    void PlayWakeUp(int index)
    {
        snoozeTimelines[index].Play();
    }

    #region BUTTON_EVENTS

    /// <summary>
    /// メニュー終了ボタンイベント。
    /// </summary>
    public void ReturnTitle()
    {
        ScreenFadeManager.Instance.FadeOut(0.5f, Color.white, () =>
        {
            SceneManager.LoadScene("Title (Elf)");
        });
    }

    /// <summary>
    /// リプレイボタンイベント。
    /// </summary>
    public void Replay()
    {
        BlinkFadeManager.Instance.FadeOut(1.5f, () =>
        {
            SceneManager.LoadScene("Alerm");
        });
    }

    /// <summary>
    /// メニューアイテム表示。
    /// </summary>
    public void ShowMenu(bool isShow)
    {
        if (isShow)
        {
            // Both branches tween only the menu's alpha over 0.25 seconds.
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 1, 0.25f);
        }
        else
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 0, 0.25f);
        }
    }
    #endregion

    #region TIMELINE_EVENTS
    /// <summary>
    /// 目覚まし アクティブカウント開始。
    /// </summary>
    public void EndTimeline()
    {
        isPlayAlermCount = true;
    }
    #endregion

    /// <summary>
    /// シーン開始
    /// </summary>
    public void PlayStart()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);
        BlinkFadeManager.Instance.FadeOut(1, () =>
        {

            // The config index chooses which intro timeline plays and must lie within the
            // timelines array.
            timelines[GlobalConfig.Config.alermSceneIndex].Play();
            Debug.Log("START" + timelines[GlobalConfig.Config.alermSceneIndex].name);
            // The view stays dark for 2 seconds after the timeline starts, then fades in over 2
            // seconds.
            Util.Instance.WaitTime(2, () =>
            {
                BlinkFadeManager.Instance.FadeIn(2, null);
            });
        });
    }

    public void Wakeup()
    {
        // Timers over 600 play the first wake-up timeline; 600 or less, including exactly 600,
        // play the second.
        if (GlobalConfig.Config.alermTimer > 600)
        {
            wakeupTimelines[0].Play();
        } 
        else
        {
            wakeupTimelines[1].Play();
        }
    }
    
}
