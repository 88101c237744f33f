/*
 * Runs the top scene of a VR app: each Start counts the play, applies thumb-controller options,
 * resets alarm and figure choices, places the player rig, picks the time-zone room and the actor
 * for the active title, then wakes or fades in and unlocks either the door and tips or the
 * tutorial trigger. Update polls the Escape key and two forward gaze raycasts that start the
 * tutorial or show one-time tips. UI callbacks store choices in GlobalConfig.Config and load
 * scenes after a fade. The two static flags persist across scene loads within the process, so
 * reloading this scene keeps them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Events;
using DG.Tweening;
using MirrorLight;

/// <summary>
/// トップシーン
/// </summary>
public class Top : MonoBehaviour
{
    /// <summary>
    /// Rig root that Start moves so that the camera, not the rig origin, ends up over
    /// playerStandPosition.
    /// </summary>
    [SerializeField]
    private Transform player = null;
    [SerializeField]
    private Camera playerCamera = null;
    [SerializeField]
    private Transform playerStandPosition = null;
    [SerializeField]
    private Light actorLight = null;
    [SerializeField]
    private Image sceneSelectImg = null;
    [SerializeField]
    private Image timerSelectImg = null;
    [SerializeField]
    private Image figureSelectImg = null;
    [SerializeField]
    private Image timeZoneSelectImg = null;
    /// <summary>
    /// Children are indexed by (int)TimeZone and each child's first child marks where the time-zone
    /// selection background is placed.
    /// </summary>
    [SerializeField]
    private Transform timzeZoneContents = null;
    [SerializeField]
    private PlayableDirector doorOpenTimelineDirector = null;
    [SerializeField]
    private PlayableDirector doorFullOpenTimelineDirector = null;
    /// <summary>
    /// Indexed by (int)TimeZone, with index 4 reserved for the SagiriSwim afternoon case, so that
    /// title needs at least five entries.
    /// </summary>
    [SerializeField]
    private TimeZoneObjects[] timeZoneObjects = null;
    /// <summary>
    /// Entries whose appTitle matches the active title are kept and the rest are hidden; if several
    /// match, the last one sets actorObj and actorAnimator.
    /// </summary>
    [SerializeField]
    private ActorObjects[] actorObjects = null;
    [SerializeField]
    private GameObject alermMenuIcon = null;
    [SerializeField]
    private GameObject doorOpenTrigger = null;
    [SerializeField]
    private GameObject excursionsItems = null;
    /// <summary>
    /// Shown in order, 7 seconds apart; the fifth tip (index 4) also turns on gaze control.
    /// </summary>
    [SerializeField]
    private CanvasGroup[] tutorialTips = null;
    [SerializeField]
    private CanvasGroup endTutorialTips = null;
    /// <summary>
    /// Index 0 belongs to the Exc1 collider, index 2 to Exc2, and index 1 to the menu tip shown
    /// after the door opens.
    /// </summary>
    [SerializeField]
    private CanvasGroup[] excTips = null;
    [SerializeField]
    private GameObject tutorialGazeTarget = null;
    [SerializeField]
    private GameObject tutorialStartCollider = null;

    /// <summary>
    /// 現在の時間帯オブジェクト
    /// </summary>
    private TimeZoneObjects timeObj = null;
    /// <summary>
    /// 現在のキャラクターオブジェクト
    /// </summary>
    private GameObject actorObj = null;
    /// <summary>
    /// Set only when an actorObjects entry matches, and OpenRoomDoor and ActorActivate use it and
    /// actorObj directly.
    /// </summary>
    private Animator actorAnimator = null;
    /// <summary>
    /// Tipsレイキャスタ
    /// </summary>
    private Raycaster tipsRaycaster = null;
    /// <summary>
    /// チュートリアルレイキャスタ
    /// </summary>
    private Raycaster tutorialRaycaster = null;

    /// <summary>
    /// Static so that only the first Start in the process uses the wake-up blink, while later loads
    /// of this scene fade in instead.
    /// </summary>
    private static bool launched = false;
    /// <summary>
    /// チュートリアル再生済み
    /// </summary>
    private static bool isTutorialPlayed = false;

    /// <summary>
    /// 時間帯オブジェクトセット
    /// </summary>
    [System.Serializable]
    public class TimeZoneObjects
    {
        /// <summary>
        /// 所属する環境
        /// </summary>
        public GlobalConfig.Environment environment = null;
        /// <summary>
        /// アクターアニメーションタイムライン
        /// </summary>
        public PlayableDirector actorTimelineDirector = null;
    }

    /// <summary>
    /// アクターオブジェクトセット
    /// </summary>
    [System.Serializable]
    public class ActorObjects
    {
        /// <summary>
        /// アプリケーションのタイトルID
        /// </summary>
        public AppBuildSettings.AppTitleList appTitle;
        /// <summary>
        /// アクターオブジェクト
        /// </summary>
        public GameObject actor;
    }

    private void Awake()
    {
    }

    private void Start()
    {
        // Counts each time this scene starts, including returns from other scenes and time-zone
        // reloads, not each app launch.
        int playCount = PlayerPrefs.GetInt("vr_playcount", 0);
        PlayerPrefs.SetInt("vr_playcount", playCount + 1);

        // 環境設定
        switch (GlobalConfig.Config.GetConfigByThumbCon())
        {
            // Only the ThumbCon flag is cleared here; the move flags keep whatever values they
            // already had.
            case GlobalConfig.Config.ThumbCon.None:
                {
                    // トラックパッド操作無効
                    TCVRBehaviour.Instance.ThumbConEnabled = false;
                }
                break;
            case GlobalConfig.Config.ThumbCon.ThumbCon:
                {
                    // トラックパッド操作
                    TCVRBehaviour.Instance.ThumbConEnabled = true;
                    TCVRBehaviour.Instance.VerticalMoveEnabled = true;
                    TCVRBehaviour.Instance.HorizontalMoveEnabled = true;
                }
                break;
            case GlobalConfig.Config.ThumbCon.Move:
                {
                    // 前進、後退
                    TCVRBehaviour.Instance.ThumbConEnabled = true;
                    TCVRBehaviour.Instance.VerticalMoveEnabled = false;
                    TCVRBehaviour.Instance.HorizontalMoveEnabled = false;
                }
                break;
        }

        // アラームシーン初期化
        GlobalConfig.Config.alermSceneIndex = 0;
        // Stored in seconds (600 is ten minutes), the same unit SelectAlermTimer writes.
        GlobalConfig.Config.alermTimer = 600;
        // フィギュアシーン初期化
        GlobalConfig.Config.figureIndex = 0;

        // Separate raycasters let the tutorial trigger and the tips be switched on at different
        // times; both start disabled.
        tipsRaycaster = new Raycaster();
        tipsRaycaster.RaycastEnabled = false;
        tutorialRaycaster = new Raycaster();
        tutorialRaycaster.RaycastEnabled = false;

        // レイキャストの無効化
        VRBaseRaycaster.Instance.raycastEnabled = false;

        // The persisted flag is read only while the static one is false; tutorialRaycaster is
        // enabled regardless, but Update casts it only while the flag stays false.
        if (!isTutorialPlayed)
        {
            isTutorialPlayed = PlayerPrefs.GetInt("k_tutorial", 0) == 1;
            tutorialRaycaster.RaycastEnabled = true;
        }

        // プレイヤー初期化
        player.position = playerStandPosition.position;
        player.rotation = playerStandPosition.rotation;
        // The camera position is read after the rig is rotated, so the horizontal offset is
        // measured in the final orientation.
        Vector3 distance = (player.position - playerCamera.transform.position);
        // Example: the stand point is at the origin and the camera sits at (0.3, 1.6, -0.2);
        // distance is (-0.3, -1.6, 0.2), so the rig moves to (-0.3, 0, 0.2) and the camera lands
        // at (0, 1.6, 0), with height left alone.
        player.position = new Vector3(player.position.x + distance.x, player.position.y, player.position.z + distance.z);

        // 起動時の目覚めの後も、シーンに戻った時のフェードインの後も同じ状態にする
        UnityAction onOpenEyes = () =>
        {
            // The static flag is read when BlinkFadeManager invokes the callback, not when it is
            // created.
            if (isTutorialPlayed)
            {
                doorOpenTrigger.SetActive(true);
                // Tipsの有効化
                tipsRaycaster.RaycastEnabled = true;
                // レイキャストの有効化
                VRBaseRaycaster.Instance.raycastEnabled = true;
            }
            else
            {
                tutorialStartCollider.SetActive(true);
            }
        };

        if (!launched)
        {
            BlinkFadeManager.Instance.WakeUpBlink(onOpenEyes);
            launched = true;
        }
        else
        {
            BlinkFadeManager.Instance.FadeIn(1, onOpenEyes);
        }

        // 時間選択の背景セット
        timeZoneSelectImg.transform.position = timzeZoneContents.GetChild((int)GlobalConfig.Config.TimeZone).GetChild(0).position;

        // 時間帯の初期化
        foreach (TimeZoneObjects zone in timeZoneObjects)
        {
            // Every room is switched off first so that only the chosen one stays active.
            zone.environment.room.SetActive(false);
        }

        timeObj = timeZoneObjects[(int)GlobalConfig.Config.TimeZone];
        if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.SagiriSwim && GlobalConfig.Config.TimeZone == GlobalConfig.Config.TimeZoneList.Afternoon)
        {
            // SagiriSwim in the afternoon uses the fifth entry instead of the one indexed by its
            // time zone.
            timeObj = timeZoneObjects[4];
        }
        timeObj.environment.room.SetActive(true);

        actorLight.color = timeObj.environment.lightColor;
        // The light takes the room's color but starts dark until ActorActivate ramps it up.
        actorLight.intensity = 0;

        // キャラクター初期化
        foreach (ActorObjects actor in actorObjects)
        {
            if (actor.appTitle == AppBuildSettings.ActiveTitle)
            {
                Debug.Log(actor.appTitle);

                actorObj = actor.actor;

                // Kept off until OpenRoomDoor turns it back on.
                actorObj.GetComponent<EyeExtension>().enabled = false;

                actorAnimator = actor.actor.GetComponent<Animator>();
            }
            else
            {
                // Only non-matching actors are deactivated; the matching actor keeps its current
                // state until ActorActivate enables it.
                actor.actor.SetActive(false);
            }
        }
    }

    void Update()
    {
        // バックボタンでメニューへ戻る
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape fades out over 0.5 seconds and then loads the UserConfig scene.
            BlinkFadeManager.Instance.FadeOut(0.5f,
                () => { SceneManager.LoadScene("UserConfig"); });
        }

        // TutorialStart
        if (!isTutorialPlayed)
        {
            // Casts 2 units along the camera's forward axis against the TutorialStart layer only.
            tutorialRaycaster.RaycastForward(playerCamera.transform, 2f, LayerMask.GetMask("TutorialStart"),
                (RaycastHit hit, bool isHit) =>
                {
                    if (isHit)
                    {
                        tutorialStartCollider.SetActive(false);
                        // Setting the flag stops further casts, so the tutorial starts once; it is
                        // written to PlayerPrefs only in OnEndTutorial.
                        isTutorialPlayed = true;

                        StartCoroutine(PlayTutorial());
                    }
                });
        }

        // Exc_Tips
        tipsRaycaster.RaycastForward(playerCamera.transform, 2f, LayerMask.GetMask("TipsCollider"),
            (RaycastHit hit, bool isHit) =>
            {
                if (isHit)
                {
                    // The collider is hidden on any hit, so each tip collider fires once per scene
                    // load, and its PlayerPrefs key limits the tip to the first time ever.
                    hit.collider.gameObject.SetActive(false);

                    switch (hit.collider.gameObject.name)
                    {
                        case "Exc1":
                            // A missing key reads as 0, so the tip shows until the key is stored
                            // as 1.
                            if (PlayerPrefs.GetInt("k_tutorial_Exc1") != 1)
                            {
                                // アラームと間違えて本を開くの防止説明
                                OpenTips(excTips[0]);
                                PlayerPrefs.SetInt("k_tutorial_Exc1", 1);
                            }
                            break;
                        case "Exc2":
                            if (PlayerPrefs.GetInt("k_tutorial_Exc2") != 1)
                            {
                                // フィギュアシーンで色を変更できるの説明
                                OpenTips(excTips[2]);
                                PlayerPrefs.SetInt("k_tutorial_Exc2", 1);
                            }
                            break;
                    }
                }
            });
    }

    /// <summary>
    /// チュートリアル
    /// </summary>
    private IEnumerator PlayTutorial()
    {
        // チュートリアル開始
        for (int i = 0; i < tutorialTips.Length; i++)
        {
            OpenTips(tutorialTips[i]);
            // Raycasting and the gaze target come on together with the fifth tip.
            if (i == 4)
            {
                // 視線設置前に操作を有効化
                VRBaseRaycaster.Instance.raycastEnabled = true;
                // 視線操作吹き出しの有効化
                tutorialGazeTarget.SetActive(true);
            }
            // OpenTips keeps a tip up for 0.5 s grow, a 6 s delay and a 0.25 s shrink, 6.75 s in
            // all, so the next tip opens after the previous one has closed.
            yield return new WaitForSeconds(7);
        }

        // Unlike OpenTips this panel does not close itself; it stays up until OnEndTutorial.
        endTutorialTips.gameObject.SetActive(true);
        endTutorialTips.transform.localScale = Vector3.zero;
        DOTween.To(() => endTutorialTips.alpha, (alpha) => endTutorialTips.alpha = alpha, 1, 0.5f);
        endTutorialTips.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Ends the tutorial by shrinking the end panel, unlocking the door, tips and raycasting, and
    /// storing k_tutorial so later Starts skip the tutorial.
    /// </summary>
    public void OnEndTutorial()
    {
        endTutorialTips.transform.DOScale(0, 0.25f).SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                endTutorialTips.gameObject.SetActive(false);
            });

        // 視線操作吹き出しの無効化
        tutorialGazeTarget.SetActive(false);
        // ドア触れるように
        doorOpenTrigger.SetActive(true);
        // Tipsの有効化
        tipsRaycaster.RaycastEnabled = true;
        // レイキャストの有効化
        VRBaseRaycaster.Instance.raycastEnabled = true;

        PlayerPrefs.SetInt("k_tutorial", 1);
    }

    /// <summary>
    /// Does nothing while the tip is already active, so repeated hits during its 6.75 s lifetime
    /// are ignored.
    /// </summary>
    private void OpenTips(CanvasGroup tips)
    {
        if (!tips.gameObject.activeSelf)
        {
            tips.gameObject.SetActive(true);
            tips.transform.localScale = Vector3.zero;
            DOTween.To(() => tips.alpha, (alpha) => tips.alpha = alpha, 1, 0.5f);
            // The shrink and deactivation are chained to the end of the grow tween, so the full
            // sequence runs from a single call.
            tips.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack)
                .OnComplete(() => {
                    tips.transform.DOScale(0, 0.25f).SetEase(Ease.InBack).SetDelay(6)
                        .OnComplete(() => {
                            tips.gameObject.SetActive(false);
                        });
                });
        }
    }

    public void OnTransition(string sceneName)
    {
        // Plays the decision sound, then fades for 1 second before loading the named scene.
        SoundManager.Instance.PlaySE("se_decision_1");

        BlinkFadeManager.Instance.FadeOut(1,
            () => { SceneManager.LoadScene(sceneName); });
    }

    /// <summary>
    /// ドアを開ける方向表現開始
    /// </summary>
    public void OpenRoomDoor()
    {
        actorObj.GetComponent<EyeExtension>().enabled = true;
        // Re-enables the eye component that Start disabled and fires the animator's "ROOM IN"
        // trigger alongside the door timeline.
        actorAnimator.SetTrigger("ROOM IN");
        doorFullOpenTimelineDirector.Play();

        excursionsItems.SetActive(true);

        // メニュー解説
        if (GlobalConfig.Config.GetConfigByThumbCon() != GlobalConfig.Config.ThumbCon.None && PlayerPrefs.GetInt("k_tutorial_1") != 1)
        {
            PlayerPrefs.SetInt("k_tutorial_1", 1);
            OpenTips(excTips[1]);
        }
    }

    /// <summary>
    /// アラーム時間帯の選択ボタン
    /// </summary>
    public void SelectScene(Transform t)
    {
        // 効果音再生
        SoundManager.Instance.PlaySE("se_decision_2");

        // Buttons must be ordered among their siblings in the same order as the alarm scenes,
        // because the index is stored as-is.
        GlobalConfig.Config.alermSceneIndex = t.GetSiblingIndex();
        sceneSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(sceneSelectImg));
    }

    /// <summary>
    /// アラームタイマーの選択ボタン
    /// </summary>
    public void SelectAlermTimer(Transform t)
    {
        // 効果音再生
        SoundManager.Instance.PlaySE("se_decision_2");

        // The button name must be an integer number of minutes; "10" stores 600 seconds, and a
        // non-numeric name makes int.Parse throw.
        GlobalConfig.Config.alermTimer = int.Parse(t.name) * 60;
        timerSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(timerSelectImg));
    }

    /// <summary>
    /// フィギュアの選択ボタン
    /// </summary>
    public void SelectFigure(Transform t)
    {
        // 効果音再生
        SoundManager.Instance.PlaySE("se_decision_2");

        GlobalConfig.Config.figureIndex = t.GetSiblingIndex();
        figureSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(figureSelectImg));
    }

    /// <summary>
    /// 時間帯の選択ボタン
    /// </summary>
    public void SelectTimeZone(Transform t)
    {
        // 効果音再生
        SoundManager.Instance.PlaySE("se_decision_2");

        timeZoneSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(timeZoneSelectImg));

        // Sibling indices 0 to 3 map to Morning through Night; any other index leaves TimeZone
        // unchanged, but the scene still reloads.
        switch (t.GetSiblingIndex())
        {
            case 0:
                GlobalConfig.Config.TimeZone = GlobalConfig.Config.TimeZoneList.Morning;
                break;
            case 1:
                GlobalConfig.Config.TimeZone = GlobalConfig.Config.TimeZoneList.Afternoon;
                break;
            case 2:
                GlobalConfig.Config.TimeZone = GlobalConfig.Config.TimeZoneList.Evening;
                break;
            case 3:
                GlobalConfig.Config.TimeZone = GlobalConfig.Config.TimeZoneList.Night;
                break;
        }

        // Reloading this scene lets Start re-apply the room, light and selection background for
        // the new time zone.
        BlinkFadeManager.Instance.FadeOut(1,
            () => { SceneManager.LoadScene(SceneManager.GetActiveScene().name); });
    }

    /// <summary>
    /// 円描画
    /// </summary>
    private IEnumerator DrawCircle(Image img)
    {
        img.fillAmount = 0;
        while (img.fillAmount < 1)
        {
            // The fill rises 5 per second, so it takes about 0.2 seconds, around 12 frames at 60
            // fps.
            img.fillAmount += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// キャラクター活性化
    /// </summary>
    public void ActorActivate()
    {
        actorObj.SetActive(true);
        // Adds the Actor layer to the camera's culling mask so the actor becomes visible.
        playerCamera.cullingMask |= 1 << LayerMask.NameToLayer("Actor");

        // 光陰処理
        StartCoroutine(UpdateIntensity());
    }

    /// <summary>
    /// 光陰処理
    /// </summary>
    private IEnumerator UpdateIntensity()
    {
        // Ramps from 0.01 by deltaTime, reaching 1 after about a second, and may end slightly
        // above 1.
        float intensity = actorLight.intensity = 0.01f;
        while (intensity < 1)
        {
            intensity += Time.deltaTime;
            actorLight.intensity = intensity;
            yield return new WaitForEndOfFrame();
        }

        // The actor timeline starts only after the light has finished ramping up.
        timeObj.actorTimelineDirector.Evaluate();
        timeObj.actorTimelineDirector.playableGraph.Play();
    }

    /// <summary>
    /// ドアオープン・クローズ
    /// </summary>
    public void OnOpenDoor()
    {
        // Evaluates the door timeline's current state, then plays its graph directly.
        doorOpenTimelineDirector.Evaluate();
        doorOpenTimelineDirector.playableGraph.Play();
    }

    /// <summary>
    /// アプリ終了
    /// </summary>
    public void OnApplicaitonQuit()
    {
        // アプリ終了
        Application.Quit();
    }

    /// <summary>
    /// お出かけアイコン
    /// </summary>
    public void OnExcursionIconEnter(Transform t)
    {
        // Snaps the scale to 1 before tweening, so an interrupted exit still grows from a known
        // size to 1.2 over 0.2 seconds.
        t.localScale = Vector3.one;
        t.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
    }

    public void OnExcursionIconExit(Transform t)
    {
        // The reverse of the enter effect: it snaps to 1.2 and shrinks back to 1 over 0.1 seconds.
        t.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        t.DOScale(Vector3.one, 0.1f);
    }

    public void OnFigureScene(int figureIndex)
    {
        SoundManager.Instance.PlaySE("se_decision_2");
        // Takes the index from the argument, unlike SelectFigure, which uses the button's sibling
        // index.
        GlobalConfig.Config.figureIndex = figureIndex;

        BlinkFadeManager.Instance.FadeOut(0.5f, () => { SceneManager.LoadScene("Figures"); });
    }

    public void OnAlermScene()
    {
        SoundManager.Instance.PlaySE("se_decision_2");

        BlinkFadeManager.Instance.FadeOut(0.5f, () => { SceneManager.LoadScene("Alerm"); });
    }
}
