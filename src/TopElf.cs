/*
 * Runs the hub room of the game: it records the play count, applies the controller settings,
 * resets the alarm and figure choices and shows the room and light for the chosen time zone. Two
 * static flags persist across scene reloads: `launched` picks the wake-up blink over a plain fade,
 * and `isTutorialPlayed` decides whether eye-open enables the start trigger or the tutorial
 * trigger. Update casts gaze rays from the camera to start the tutorial coroutine and to open
 * one-time tips. Menu callbacks store choices in GlobalConfig and leave through a fade-out before
 * loading a scene, or reload this scene so Start rebuilds the room for a new time zone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using MirrorLight;
using DG.Tweening;

public class TopElf : MonoBehaviour
{
    [SerializeField]
    private Transform player;
    [SerializeField]
    private Camera playerCamera;
    [SerializeField]
    private Light actorLight;
    [SerializeField]
    private Image sceneSelectImg;
    [SerializeField]
    private Image timerSelectImg;
    [SerializeField]
    private Image figureSelectImg;
    [SerializeField]
    private Image timeZoneSelectImg;
    [SerializeField]
    private Transform timzeZoneContents;
    [SerializeField]
    private TimeZoneObjects[] timeZoneObjects;
    [SerializeField]
    private GameObject actor;
    [SerializeField]
    private GameObject alermMenuIcon;
    [SerializeField]
    private GameObject excursionsItems;
    [SerializeField]
    private GameObject startCollider;

    [SerializeField]
    private CanvasGroup[] tutorialTips;
    [SerializeField]
    private CanvasGroup endTutorialTips;

    [SerializeField]
    private CanvasGroup[] excTips;

    [SerializeField]
    private GameObject tutorialGazeTarget;

    //チュートリアルスタートトリガー
    [SerializeField]
    private GameObject tutorialStartCollider;
    /// <summary>
    /// Static, so it stays true after a scene reload; only the first Start of the run plays the
    /// wake-up blink.
    /// </summary>
    private static bool launched = false;

    private TimeZoneObjects timeObj;
    private Animator actorAnimator;
    private Raycaster tipsRaycaster;
    private Raycaster tutorialRaycaster;

    /// <summary>
    /// Static, so after the tutorial is triggered once, later loads skip the PlayerPrefs read and
    /// the tutorial ray.
    /// </summary>
    private static bool isTutorialPlayed;

    private void Awake()
    {
        
    }

    private void Start()
    {
        //プレイカウント加算
        int playCount = PlayerPrefs.GetInt("vr_playcount", 0);
        // PlayerPrefs.GetInt falls back to 0, so the first run stores 1.
        PlayerPrefs.SetInt("vr_playcount", playCount + 1);

        //Config読み取りとconfigByThumbCon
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

        //デフォルトセット
        GlobalConfig.Config.alermSceneIndex = 0;
        GlobalConfig.Config.alermTimer = 600f;
        GlobalConfig.Config.figureIndex = 0;

        //Raycasters初期化
        tipsRaycaster = new Raycaster();
        tipsRaycaster.RaycastEnabled = false;
        tutorialRaycaster = new Raycaster();
        tutorialRaycaster.RaycastEnabled = false;
        // All gaze input stays off until the eyes-open callback or the tutorial turns it on.
        VRBaseRaycaster.Instance.raycastEnabled = false;

        //チュートリアル初回判定
        if (isTutorialPlayed != true)
        {
            isTutorialPlayed = PlayerPrefs.GetInt("k_tutorial", 0) == 1;
            // The tutorial ray is enabled even when the saved key says the tutorial was done, but
            // Update only casts it while `isTutorialPlayed` is false.
            tutorialRaycaster.RaycastEnabled = true;
        }

        //プレイヤーの位置補正
        Vector3 adj = player.position - playerCamera.transform.position;
        // Adds the player-to-camera offset on X and Z only; with player x 0 and camera x 0.5,
        // adj.x is -0.5 and the player moves to x -0.5, while height is kept.
        player.position = new Vector3(player.position.x + adj.x, player.position.y, player.position.z + adj.z);

        //フェードイン (起動時の目覚めの後も、シーンに戻った時も同じ状態にする)
        UnityAction onOpenEyes = () =>
        {
            if (isTutorialPlayed == true)
            {
                startCollider.SetActive(true);
                tipsRaycaster.RaycastEnabled = true;
                VRBaseRaycaster.Instance.raycastEnabled = true;
            }
            else
            {
                tutorialStartCollider.SetActive(true);
            }
        };
        if (launched == false)
        {
            BlinkFadeManager.Instance.WakeUpBlink(onOpenEyes);
            launched = true;
        }
        else
        {
            BlinkFadeManager.Instance.FadeIn(1f, onOpenEyes);
        }

        //タイムゾーン別の環境セット
        timeZoneSelectImg.transform.position = timzeZoneContents.GetChild((int)GlobalConfig.Config.TimeZone).GetChild(0).position;

        //タイムゾーンオフセット
        foreach (var zone in timeZoneObjects)
        {
            zone.environment.room.SetActive(false);
        }
        // Indexing by the enum value requires timeZoneObjects to be ordered like TimeZoneList;
        // only this zone's room is left active.
        timeObj = timeZoneObjects[(int)GlobalConfig.Config.TimeZone];
        timeObj.environment.room.SetActive(true);
        actorLight.color = timeObj.environment.lightColor;

        //Actor非アクティベート・アニメーター取得
        actor.GetComponent<MirrorLight.EyeExtension>().enabled = false;
        actorAnimator = actor.GetComponent<Animator>();
    }

    void Update()
    {
        //ESCでコンフィグへ戻る
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BlinkFadeManager.Instance.FadeOut(0.5f, () =>
            {
                SceneManager.LoadScene("UserConfig");
            });
        }

        //チュートリアル初回は最初のトリガー
        if (isTutorialPlayed != true)
        {
            // Two-unit forward ray on the TutorialStart layer; on hit the flag is set at once, so
            // the coroutine starts only one time.
            tutorialRaycaster.RaycastForward(playerCamera.transform, 2f, LayerMask.GetMask("TutorialStart"),
              (hit, isHit) =>
              {
                  if (isHit == true)
                  {
                      tutorialStartCollider.SetActive(false);
                      isTutorialPlayed = true;

                      StartCoroutine(PlayTutorial());
                  }
              });
        }

        //Tips時のRaycast
        tipsRaycaster.RaycastForward(playerCamera.transform, 2f, LayerMask.GetMask("TipsCollider"), (hit, isHit) =>
        {
            if (isHit == true)
            {
                // Hiding the hit collider stops the ray from hitting it again until the scene
                // reloads.
                hit.collider.gameObject.SetActive(false);

                switch (hit.collider.gameObject.name)
                {
                    case "Exc1":
                        //1回のみ表示
                        if (PlayerPrefs.GetInt("k_tutorial_Exc1") != 1)
                        {
                            OpenTips(excTips[0]);
                            PlayerPrefs.SetInt("k_tutorial_Exc1", 1);
                        }
                        break;
                    case "Exc2":
                        //1回のみ表示
                        if (PlayerPrefs.GetInt("k_tutorial_Exc2") != 1)
                        {
                            // Index 2 is used here because index 1 is the tip shown by
                            // OpenRoomDoor.
                            OpenTips(excTips[2]);
                            PlayerPrefs.SetInt("k_tutorial_Exc2", 1);
                        }
                        break;
                }
            }
        });
    }

    private IEnumerator PlayTutorial()
    {
        //説明を開始
        for (int i = 0; i < tutorialTips.Length; i++)
        {
            OpenTips(tutorialTips[i]);
            // The fifth tip also enables VR raycasting and the gaze target; fewer than five tips
            // means they are never enabled here.
            if (i == 4)
            {
                VRBaseRaycaster.Instance.raycastEnabled = true;
                tutorialGazeTarget.SetActive(true);
            }
            // OpenTips keeps a tip up for 0.5 + 6 + 0.25 = 6.75 seconds, so each one is gone
            // before the next opens 7 seconds later.
            yield return new WaitForSeconds(7);
        }

        //ゲーム開始方法のお知らせ
        endTutorialTips.gameObject.SetActive(true);
        endTutorialTips.transform.localScale = Vector3.zero;
        DOTween.To(() => endTutorialTips.alpha, alpha => endTutorialTips.alpha = alpha, 1, 0.5f);
        endTutorialTips.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
    }

    public void OnEndTutorial()
    {
        //チュートリアル終了UI非表示
        endTutorialTips.transform.DOScale(0, 0.25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            endTutorialTips.gameObject.SetActive(false);
        });

        //スタートトリガーをオン
        tutorialGazeTarget.SetActive(false);
        // Enables the same triggers as the eyes-open callback, since the callback skipped them
        // while the tutorial had not been played.
        startCollider.SetActive(true);
        tipsRaycaster.RaycastEnabled = true;
        VRBaseRaycaster.Instance.raycastEnabled = true;

        //チュートリアル終了者に記録
        PlayerPrefs.SetInt("k_tutorial", 1);
    }

    private void OpenTips(CanvasGroup tips)
    {
        // A tip that is already showing is left alone, so repeat calls never stack tweens on it.
        if (tips.gameObject.activeSelf == false)
        {
            tips.gameObject.SetActive(true);
            tips.transform.localScale = Vector3.zero;

            // Alpha is not reset before this tween, so a tip shown before begins from the alpha it
            // last had.
            DOTween.To(() => tips.alpha, alpha => tips.alpha = alpha, 1, 0.5f);
            tips.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // The hide waits 6 seconds after the pop-in ends, then shrinks for 0.25 seconds
                // and deactivates the tip.
                tips.transform.DOScale(0, 0.25f).SetEase(Ease.InBack).SetDelay(6).OnComplete(() =>
                {
                    tips.gameObject.SetActive(false);
                });
            });
        }
    }

    /// <summary>
    /// 指定シーンへ遷移
    /// </summary>
    /// <param name="sceneName">Scene名</param>
    public void OnTransition(string sceneName)
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        BlinkFadeManager.Instance.FadeOut(1f, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    public void OpenRoomDoor()
    {
        actor.GetComponent<MirrorLight.EyeExtension>().enabled = true;
        excursionsItems.SetActive(true);

        if (GlobalConfig.Config.GetConfigByThumbCon() != GlobalConfig.Config.ThumbCon.None)
        {
            // This tip appears only when a thumb controller mode is set, and only on the first
            // door opening ever saved.
            if (PlayerPrefs.GetInt("k_tutorial_1") != 1)
            {
                PlayerPrefs.SetInt("k_tutorial_1", 1);
                OpenTips(excTips[1]);
            }
        }
    }

    public void SelectScene(Transform t)
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        // The sibling index of the clicked item is stored, so menu order defines the scene index.
        GlobalConfig.Config.alermSceneIndex = t.GetSiblingIndex();
        sceneSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(sceneSelectImg));
    }

    public void SelectAlermTimer(Transform t)
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        // The object name is read as minutes; "10" gives 600 seconds, and a non-numeric name makes
        // int.Parse throw.
        GlobalConfig.Config.alermTimer = int.Parse(t.name) * 60f;
        timerSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(timerSelectImg));
    }

    public void SelectFigure(Transform t)
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        GlobalConfig.Config.figureIndex = t.GetSiblingIndex();
        figureSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(figureSelectImg));
    }

    public void SelectTimeZone(Transform t)
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        timeZoneSelectImg.transform.position = t.GetChild(0).position;
        StartCoroutine(DrawCircle(timeZoneSelectImg));

        // Sibling indexes 0–3 map to the four zones; any other index leaves TimeZone unchanged but
        // the scene is still reloaded.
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

        BlinkFadeManager.Instance.FadeOut(1, () =>
        {
            // Reloading the active scene makes Start rebuild the room and light for the new zone.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        });
    }

    /// <summary>
    /// Restarts the ring fill from empty; at 5 per second it fills in about 0.2 seconds.
    /// </summary>
    private IEnumerator DrawCircle(Image img)
    {
        img.fillAmount = 0;
        while (img.fillAmount < 1)
        {
            img.fillAmount += Time.deltaTime * 5;
            yield return new WaitForEndOfFrame();
        }
    }

    public void ActorActivate()
    {
        //スタートトリガー非表示
        startCollider.SetActive(false);

        // Evaluate applies the timeline's starting state before playback begins on the graph of
        // the current zone's director.
        timeObj.actorTimelineDirector.Evaluate();
        timeObj.actorTimelineDirector.playableGraph.Play();

        //遷移時に再度アニメーター取得
        if (actorAnimator == null)
        {
            actorAnimator = actor.GetComponent<Animator>();
        }

        actorAnimator.SetTrigger("ROOM IN");
    }

    public void OnApplicaitonQuit()
    {
        Application.Quit();
    }

    public void OnExcursionIconEnter(Transform t)
    {
        // Setting the start scale first makes every hover tween begin from the same size, even if
        // an earlier tween was cut short.
        t.localScale = Vector3.one;
        t.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .2f);
    }

    public void OnExcursionIconExit(Transform t)
    {
        t.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        t.DOScale(Vector3.one, .1f);
    }

    public void OnFigureScene(int figureIndex)
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        // The index is stored before the fade so the loaded scene can read it.
        GlobalConfig.Config.figureIndex = figureIndex;
        BlinkFadeManager.Instance.FadeOut(0.5f, () =>
        {
            SceneManager.LoadScene("Figures (Elf)");
        });
    }

    public void OnAlermScene()
    {
        SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        BlinkFadeManager.Instance.FadeOut(0.5f, () =>
        {
            SceneManager.LoadScene("Alerm (Elf)");
        });
    }

    /// <summary>
    /// One entry per time zone, placed at the index equal to that zone's enum value.
    /// </summary>
    [System.Serializable]
    public class TimeZoneObjects
    {
        public GlobalConfig.Environment environment;
        public PlayableDirector actorTimelineDirector;
        public Transform lightVector;
    }
}
