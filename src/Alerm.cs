/*
 * Runs the alarm scene: after a gaze-started intro timeline, it counts down the configured alarm
 * time, then moves the active title's actor to a wake-up spot and replays snooze timelines until
 * Wakeup is called. Start sets controller mode, room, light and player position. PlayStart picks
 * the actor and plays the intro timeline, and EndTimeline arms the countdown that Update runs.
 * Update checks isPlayAlermCount first, so the snooze branch runs only while the countdown phase
 * is off. ReturnTitle, Replay and Escape leave by loading a scene chosen by the active title.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using DG.Tweening;
public class Alerm : MonoBehaviour
{

    [SerializeField]
    Transform player;
    [SerializeField]
    Camera playerCamera;

    [SerializeField]
    CanvasGroup menuCanvasGroup;
    [SerializeField]
    CanvasGroup[] menuItems;

    [SerializeField]
    Light actorLight;

    [SerializeField]
    Actor[] actors;

    [SerializeField]
    PlayableDirector[] timelines;

    [SerializeField]
    PlayableDirector[] snoozeTimelines;

    [SerializeField]
    PlayableDirector[] wakeupTimelines;

    [SerializeField]
    PlayableDirector[] reactionTimelines;

    [SerializeField]
    GlobalConfig.Environment[] environments;

    [SerializeField]
    GameObject startTrigger;

    [SerializeField]
    GameObject wakeupTrigger;
    [SerializeField]
    Transform wakeupPosition;
    /// <summary>
    /// Its rotation is copied onto actorLight at the moment the countdown ends.
    /// </summary>
    [SerializeField]
    Transform waleupLightRotation;

    [SerializeField]
    GameObject arrow;
    [SerializeField]
    Transform playerStandPosition;

    [System.Serializable]
    public class Actor
    {
        public AppBuildSettings.AppTitleList appTitle;
        public GameObject actor;
    }

    /// <summary>
    /// Set in PlayStart to the entry matching the active title; Update dereferences it in both
    /// phases, so those phases must not begin before PlayStart has run.
    /// </summary>
    Actor actor;
    Animator actorAnimator;
    UnityChanLipSync lipSync;
    Raycaster reactionRaycaster;

    /// <summary>
    /// True from EndTimeline until the countdown reaches zero; gates both the countdown and the
    /// gaze reactions in Update.
    /// </summary>
    bool isPlayAlermCount;
    /// <summary>
    /// Seconds left before wake-up; 0 in debug mode, so the wake-up sequence starts on the first
    /// frame after EndTimeline.
    /// </summary>
    float wakeUpDuration;
    /// <summary>
    /// Seconds since the last snooze replay, and the index of the snooze timeline last played,
    /// capped at 3.
    /// </summary>
    float snoozeTimer;
    int snoozeCount;
    bool isSnooze;

    /// <summary>
    /// Gaze time accumulated on Reaction-layer objects, compared against a random target of 5 to 10
    /// seconds that is rerolled after each reaction.
    /// </summary>
    float reactionCoolTime;
    float targetReactionCoolTime;

    #region DEBUG

    [Header("DEBUG MODE")]
    [SerializeField]
    bool debugMode;
    [SerializeField]
    int debugSceneIndex;
    [SerializeField]
    GlobalConfig.Config.TimeZoneList debugTimeZone;
    #endregion

    /// <summary>
    /// Set by CloseWorldAlert; keeps the start prompt from appearing after dismissal and Close from
    /// being called twice.
    /// </summary>
    bool isAlertClosed;
    private void Awake()
    {
        // Runs in Awake so the overrides are in place before Start and PlayStart read the scene
        // index and time zone.
        if (debugMode)
        {
            GlobalConfig.Config.alermSceneIndex = debugSceneIndex;
            GlobalConfig.Config.TimeZone = debugTimeZone;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Maps the configured controller mode to the thumb controller flags: off, fully enabled,
        // or enabled with both movement axes locked.
        switch (GlobalConfig.Config.GetConfigByThumbCon())
        {
            case GlobalConfig.Config.ThumbCon.None:
                TCVRBehaviour.Instance.ThumbConEnabled = false;
                break;
            case GlobalConfig.Config.ThumbCon.ThumbCon:
                TCVRBehaviour.Instance.ThumbConEnabled = true;
                TCVRBehaviour.Instance.VerticalMoveEnabled = true;
                TCVRBehaviour.Instance.HorizontalMoveEnabled = true;
                break;
            case GlobalConfig.Config.ThumbCon.Move:
                TCVRBehaviour.Instance.ThumbConEnabled = true;
                TCVRBehaviour.Instance.VerticalMoveEnabled = false;
                TCVRBehaviour.Instance.HorizontalMoveEnabled = false;
                break;
        }
        foreach (Actor a in actors)
        {
            a.actor.SetActive(false);
        }

        BlinkFadeManager.Instance.FadeIn(2, () =>
        {
            // If CloseWorldAlert ran during the 2 second fade, the raycaster is not enabled here
            // and the prompt is not shown.
            if (!isAlertClosed)
            {
                VRBaseRaycaster.Instance.raycastEnabled = true;
                if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
                {
                    WorldAlertManager.Instance.Show("エルフのアイコンを注視して開始", null);
                }
                else
                {
                    WorldAlertManager.Instance.Show("紗霧のアイコンを注視して開始", null);
                }
            }
        });

        if (debugMode)
        {
            wakeUpDuration = 0;
        }
        else
        {
            wakeUpDuration = GlobalConfig.Config.alermTimer;
        }

        // Only environments matching the configured time zone show their room and set the light
        // color; if several match, the last one's color remains.
        foreach(GlobalConfig.Environment e in environments)
        {
            if(e.activeTimeZone == GlobalConfig.Config.TimeZone)
            {
                e.room.SetActive(true);
                actorLight.color = e.lightColor;
            }else{
                e.room.SetActive(false);
            }
        }

        // playerの位置合わせ
        player.position = playerStandPosition.position;
        player.rotation = playerStandPosition.rotation;
        // Shifts the player so the headset, not the player origin, sits over the stand point.
        // Example: camera offset (0.3, 1.6, -0.2) from a player at (0,0,0) moves the player to
        // (-0.3, 0, 0.2), putting the camera at x 0, z 0; height is unchanged.
        var diff = playerCamera.transform.position - player.position;
        player.position = new Vector3(player.position.x - diff.x, player.position.y, player.position.z - diff.z);

        reactionRaycaster = new Raycaster();
        targetReactionCoolTime = Random.Range(5f, 10f);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BlinkFadeManager.Instance.FadeOut(0.5f, () =>
            {
                if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Top (Elf)");
                }
                else
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
                }
            });
        }


        if (isPlayAlermCount)
        {
            if (wakeUpDuration > 0)
            {
                wakeUpDuration -= Time.deltaTime;
            }
            else
            {
                // Cleared at once so the fade-out and wake-up sequence is scheduled only once, not
                // on every frame of the 3 second fade.
                isPlayAlermCount = false;

                // After the fade-out the actor moves to the wake-up spot, snooze timeline 0 plays
                // with the WAKEUP trigger and NORMAL emotion, the wake-up trigger is shown, and
                // the snooze phase begins.
                BlinkFadeManager.Instance.FadeOut(3f, () =>
                {
                    actor.actor.transform.position = wakeupPosition.position;
                    BlinkFadeManager.Instance.FadeIn(2, null);
                    PlayWakeUp(0);
                    actorAnimator.SetTrigger("WAKEUP");
                    actorAnimator.SetInteger("EMOTION", (int)ActorAnimatorManager.EmotionStatus.NORMAL);
                    wakeupTrigger.SetActive(true);
                    isSnooze = true;

                    actorLight.transform.rotation = waleupLightRotation.rotation;
                });
            }

            // Reactions are checked even on the frame the countdown expires; time accumulates only
            // in frames where the callback sees a collider within 5 units on the Reaction layer.
            reactionRaycaster.RaycastForward(playerCamera.transform, 5, LayerMask.GetMask("Reaction"), (hit, isHit) =>
            {
                if (hit.collider.gameObject != null)
                {

                    reactionCoolTime += Time.deltaTime;

                    Debug.Log(hit.collider.name+" : cooltime : "+reactionCoolTime);

                    // Example: with a target of 7.3, a reaction plays after 7.3 accumulated
                    // seconds; the counter resets and a new target between 5 and 10 is drawn.
                    if(reactionCoolTime > targetReactionCoolTime)
                    {
                        reactionCoolTime = 0;
                        targetReactionCoolTime = Random.Range(5f, 10f);
                        Reaction();
                    }
                }
            });
        }else if (isSnooze)
        {
            // Set every frame of the snooze phase to the wake-up transform's position and
            // rotation.
            actor.actor.transform.position = wakeupPosition.position;
            actor.actor.transform.rotation = wakeupPosition.rotation;

            Debug.Log("snooze * " + wakeupPosition.position + " : " + actor.actor.transform.position);
            // Every 120 seconds a replay fires: counts 1, 2 and 3 play timelines 1 to 3; from the
            // fourth replay on, the count stays at 3, LOOP is triggered and timeline 3 plays
            // again, so snoozeTimelines needs at least 4 entries.
            if(snoozeTimer > 120f)
            {
                snoozeTimer = 0;
                snoozeCount++;

                if (snoozeCount > 3)
                {
                    snoozeCount = 3;
                    actorAnimator.SetTrigger("LOOP");
                }
                PlayWakeUp(snoozeCount);
            }

            // Added after the check, so a replay fires on the first frame on which the accumulated
            // time already exceeds 120.
            snoozeTimer += Time.deltaTime;
        }
    }

    void PlayWakeUp(int index)
    {
        snoozeTimelines[index].Play();
    }

    public void ReturnTitle()
    {
        BlinkFadeManager.Instance.FadeOut(0.5f, () =>
        {
            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Top (Elf)");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
            }
        });
    }

    public void Replay()
    {
        BlinkFadeManager.Instance.FadeOut(1.5f, () =>
        {
            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Alerm (Elf)");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Alerm");
            }
        });
    }

    public void ShowMenu(bool isShow)
    {
        if (isShow)
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 1f, 0.25f);

        }
        else
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 0f, 0.25f);
        }
    }

    /// <summary>
    /// Starts the countdown phase; Update counts nothing down before this is called.
    /// </summary>
    public void EndTimeline()
    {
        isPlayAlermCount = true;
    }

    /// <summary>
    /// Hides the arrow on every call, but closes the alert only the first time.
    /// </summary>
    public void CloseWorldAlert()
    {
        arrow.SetActive(false);
        if (!isAlertClosed)
        {
            WorldAlertManager.Instance.Close();
        }
        isAlertClosed = true;
    }

    #region Timeline

    public void PlayStart()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        startTrigger.SetActive(false);
        // The actor swap and intro timeline run while the screen is dark; the fade-in starts 2
        // seconds after the timeline begins.
        BlinkFadeManager.Instance.FadeOut(1, () =>
        {
            foreach (Actor a in actors)
            {

                // Each matching entry is activated and the last becomes the current actor; at
                // least one entry must match, since the GetComponent calls below read it.
                if(a.appTitle == AppBuildSettings.ActiveTitle)
                {
                    a.actor.SetActive(true);
                    actor = a;
                }
                else
                {
                    a.actor.SetActive(false);
                }
            }
            actorAnimator = actor.actor.GetComponent<Animator>();
            lipSync = actor.actor.GetComponent<UnityChanLipSync>();
            // alermSceneIndex must be a valid index into timelines.
            timelines[GlobalConfig.Config.alermSceneIndex].Play();
            Debug.Log("START" + timelines[GlobalConfig.Config.alermSceneIndex].name);
            Util.Instance.WaitTime(2, () =>{
                BlinkFadeManager.Instance.FadeIn(2, null);
            });
        });
    }

    public void Wakeup()
    {
        // Alarm times above 600 seconds play wake-up timeline 0; 600 or less plays timeline 1.
        if(GlobalConfig.Config.alermTimer > 600f)
        {
            wakeupTimelines[0].Play();
        }
        else
        {
            wakeupTimelines[1].Play();
        }

        wakeupTrigger.SetActive(false);
        // Ends the snooze phase; with the countdown flag already cleared, Update then only checks
        // Escape.
        isSnooze = false;
    }

    public void Reaction()
    {
        // The integer overload excludes the upper bound, so one of the first 4 reaction timelines
        // plays.
        reactionTimelines[Random.Range(0,4)].Play();
    }
    #endregion
}
