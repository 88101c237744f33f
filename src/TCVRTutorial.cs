/*
 * Runs a VR tutorial as panels and missions held in one iterator, StepPhase. Start creates it and
 * advances it by hand with MoveNext instead of starting it as a coroutine, so each yield pauses
 * until OnProcess moves it on. OnProcess is reached from a one-second touch hold in
 * UpdateTouchTime, from a one-second gaze through GazeAction and the ClearEffect callback, or from
 * public callers. While isMissionTrying is set, Update offers a tips panel on a steep camera pitch
 * and a skip prompt after ten seconds; that flag and isTipsPanelShowed choose how OnProcess
 * advances.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// TCVRTutorialが付いているGameObjectにアタッチ
/// チュートリアルフローを管理するクラス
/// </summary>
public class TCVRTutorial : MonoBehaviour
{
    /// <summary>
    /// チュートリアルフェーズ
    /// </summary>
    public enum TutorialPhase
    {
        /// <summary>
        /// Ordinal values serve as child indexes of tutorialContents in SwitchNextTutorial, and
        /// OnProcess compares against TELEPORT_1, so the member order must match the panel order
        /// under tutorialContents.
        /// </summary>
        INTRO,          // イントロ
        TIPS_1,         // ヒント1
        TIPS_2,         // ヒント2
        LOOK_AROUND,    // 周りを見回してみよう
        HEAD_ROTATE,    // 首を左右に振ってみよう
        VERTICAL_MOVE,  // 上下に振ってみよう
        TO_NEAR,        // ヘッドセットに近づいてみよう
        HORIZONTAL_MOVE,// 前後左右に動いてみよう
        TELEPORT_1,     // テレポートしてみよう1
        TELEPORT_2,     // テレポートしてみよう2
        COMPLETE,       // チュートリアル成功
    }

    /// <summary>
    /// チュートリアルオブジェクトを表現する構造体
    /// inspector上で指定する
    /// </summary>
    [System.Serializable]
    public struct TutorialObject
    {
        /// <summary>
        /// Lookup key for ActivateTutorialObject: every entry whose phase matches is activated, so
        /// several objects can belong to one phase, and all other entries are deactivated.
        /// </summary>
        public TutorialPhase phase;
        public GameObject obj;
        /// <summary>
        /// Optional spawn pose; when null the object is activated wherever it already is.
        /// </summary>
        public Transform appearPosition;
    }

    /// <summary>
    /// 次の遷移先のシーン名（必ず外部から指定）
    /// </summary>
    public static string nextScene = "Demo";


    [Header("*No need to change ----")]
    [SerializeField]
    Transform tutorialContents = null;
    [SerializeField]
    RectTransform playerCanvas = null;
    [SerializeField]
    GameObject processButton = null;
    [SerializeField]
    Transform gazeLoop = null;
    [SerializeField]
    Transform cubePositions = null;

    /// <summary>
    /// Seconds a touch must be held before it counts; the gauge fill is touchHoldTime divided by
    /// this, so 0.5 s of holding shows half a gauge.
    /// </summary>
    float fixedProcessTime = 1f;
    /// <summary>
    /// Seconds of continuous gaze needed; the gaze ring's scale is this minus the elapsed time, so
    /// it shrinks from 1 toward 0 over the gaze.
    /// </summary>
    float fixedGazeTime = 1f;

    [SerializeField]
    TutorialObject[] tutorialObjects = null;

    #region private members
    TCVRBehaviour tcvr;
    TCVRTutorialTween tween;
    TCVRTutorialSoundManager sound;

    /// <summary>
    /// Iterator object for StepPhase; each MoveNext runs the flow up to its next yield, and nothing
    /// advances it except explicit MoveNext calls.
    /// </summary>
    IEnumerator stepPhase;

    /// <summary>
    /// Phase shown now; OnProcess reads it to decide whether a tips-panel skip ends the tutorial.
    /// </summary>
    TutorialPhase currentPhase;

    [SerializeField]
    Image nextProgress;
    [SerializeField]
    Image skipProgress;
    [SerializeField]
    GameObject tapToNext;
    [SerializeField]
    GameObject tapToSkip;
    Vector3 startPositon;
    float touchHoldTime;
    /// <summary>
    /// Set once a hold completes so keeping the finger down does not fire again; only
    /// OnTouchRelease clears it.
    /// </summary>
    bool isProcessed;
    /// <summary>
    /// Marks an ongoing gaze on a target so the gaze sound starts once per gaze rather than every
    /// frame.
    /// </summary>
    bool isGazing = false;
    bool isTouched;
    /// <summary>
    /// Prevents a new follow coroutine from starting while one is still turning the canvas.
    /// </summary>
    bool isFollowing;
    /// <summary>
    /// True while a mission is underway; it enables the tips panel and help timer and makes
    /// OnProcess advance without hiding the tutorial panel first.
    /// </summary>
    bool isMissionTrying = false;
    bool isTipsPanelShowed = false;
    float gazeTimer;
    /// <summary>
    /// Counts mission time toward fixedHelpTime and is zeroed on every frame with no active
    /// mission.
    /// </summary>
    float helpTimer;
    readonly float fixedHelpTime = 10f;
    #endregion

    void Start()
    {
        // TCVRTutorialSoundManager assigns its Instance in Awake, which Unity runs for active
        // scene objects before any Start.
        tcvr = TCVRBehaviour.Instance;
        sound = TCVRTutorialSoundManager.Instance;

        startPositon = tcvr.targetPlayer.position;
        tween = GetComponent<TCVRTutorialTween>();
        // The iterator must exist before the first MoveNext; that call runs
        // SwitchNextTutorial(INTRO) and stops at the first yield.
        stepPhase = StepPhase();
        stepPhase.MoveNext();

        // 矢印演出
        tween.StartMoveEmphasisArrows();

        // All movement starts locked; StepPhase unlocks each feature at its mission and none is
        // locked again.
        tcvr.TeleportEnabled = false;
        tcvr.HeadRotationEnabled = false;
        tcvr.VerticalMoveEnabled = false;
        tcvr.HorizontalMoveEnabled = false;
    }

    void Update()
    {
        // Order each frame: turn the canvas if the head has drifted, count any touch hold, then
        // test the gaze ray.
        UIFollowing();
        UpdateTouchTime();
        UpdateRaycast();

        // Only the camera's yaw is copied, so the cube anchor turns with the player's heading but
        // stays level.
        cubePositions.eulerAngles =
            new Vector3(0, tcvr.playerCamera.transform.eulerAngles.y, 0);

        if (isMissionTrying)
        {
            // ヒントパネル判定
            if (tcvr.touchPoint == TCVRBehaviour.TouchPoint.FREE)
            {
                // カメラが上を向いてて、ヒントパネル表示していなければ
                if (!isTipsPanelShowed &&
                    tcvr.playerCamera.transform.localEulerAngles.x > 50f &&
                    tcvr.playerCamera.transform.localEulerAngles.x < 90f)
                {
                    // Shows the tips panel with the process button, so a hold now counts as a
                    // skip; hiding tapToNext leaves only the skip gauge to fill.
                    processButton.SetActive(true);
                    tween.ShowTipsPanel(true);
                    tween.ShowHelp(false);

                    isTipsPanelShowed = true;
                    if(tapToNext.activeSelf)
                    {
                        tapToNext.SetActive(false);
                    }
                }
                else if(isTipsPanelShowed &&
                    tcvr.playerCamera.transform.localEulerAngles.x < 40f)
                {
                    // The panel opens for a pitch between 50 and 90 degrees and closes only below
                    // 40, so between 40 and 50, or on wrapped values such as 350 from pitching the
                    // other way, it keeps its state.
                    processButton.SetActive(false);
                    tween.ShowTipsPanel(false);
                    isTipsPanelShowed = false;
                }
            }

            // At 60 fps helpTimer passes 10 after about 600 frames; from then on each frame
            // reaches the else branch, and the tapToSkip check makes the help show once.
            if (helpTimer < fixedHelpTime)
            {
                helpTimer += Time.deltaTime;
            }
            else
            {
                if(!tapToSkip.activeSelf)
                {
                    tween.ShowHelp(true);
                    tapToSkip.SetActive(true);
                }
            }
        }
        else
        {
            // Outside missions the timer restarts, so each mission gets its own ten seconds.
            helpTimer = 0;
        }
    }

    /// <summary>
    /// チュートリアルフローを管理するコルーチン
    /// 
    /// 極力切らないように記述を編集しているが
    /// どうしても切る必要があるので
    /// この中で管理
    /// </summary>
    /// <returns>IEnumerator (IEnumerator型はコルーチンです)</returns>
    IEnumerator StepPhase()
    {
        // ------- イントロ -------
        SwitchNextTutorial(TutorialPhase.INTRO);
        // Each yield waits for one OnProcess; mission phases use two, the first ending the
        // explanation panel and the second ending the mission itself.
        yield return null;

        // ------- ヒント1 -------
        SwitchNextTutorial(TutorialPhase.TIPS_1);

        yield return null;

        // ------- ヒント2 -------
        SwitchNextTutorial(TutorialPhase.TIPS_2);

        yield return null;

        // ------- 周りを見回そう -------
        SwitchNextTutorial(TutorialPhase.LOOK_AROUND);

        yield return null;
        // Runs once the explanation panel is dismissed: it marks the mission active, hides the
        // process button, shows this phase's objects and plays the start cue.
        isMissionTrying = true;
        processButton.SetActive(false);
        ActivateTutorialObject(currentPhase);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        // Waits for the mission to end through a trigger, a gaze or a tips-panel skip.
        yield return null;

        // ------- 首を振ってみよう -------
        SwitchNextTutorial(TutorialPhase.HEAD_ROTATE);

        yield return null;
        // Unlocked features stay enabled for the rest of the tutorial.
        tcvr.HeadRotationEnabled = true;  // 首振り機能解放

        isMissionTrying = true;
        processButton.SetActive(false);
        ActivateTutorialObject(currentPhase);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        yield return null;

        // ------- 上下に振ってみよう -------
        SwitchNextTutorial(TutorialPhase.VERTICAL_MOVE);

        yield return null;
        tcvr.VerticalMoveEnabled = true;  // 上下移動解放

        isMissionTrying = true;
        processButton.SetActive(false);
        ActivateTutorialObject(currentPhase);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        yield return null;

        // ------- ヘッドセットに近づこう -------
        SwitchNextTutorial(TutorialPhase.TO_NEAR);

        yield return null;
        tcvr.HorizontalMoveEnabled = true;  // 前後左右移動解放

        isMissionTrying = true;
        processButton.SetActive(false);
        ActivateTutorialObject(currentPhase);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        yield return null;

        // ------- 前後左右に動いてみよう -------
        SwitchNextTutorial(TutorialPhase.HORIZONTAL_MOVE);

        yield return null;
        isMissionTrying = true;
        processButton.SetActive(false);
        ActivateTutorialObject(currentPhase);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        yield return null;

        // ------- テレポート1 -------
        SwitchNextTutorial(TutorialPhase.TELEPORT_1);
        // Unlike earlier phases, the teleport objects appear while the explanation panel is still
        // showing.
        ActivateTutorialObject(currentPhase);

        yield return null;
        tcvr.TeleportEnabled = true;  // テレポート解放

        isMissionTrying = true;
        processButton.SetActive(false);
        sound.Play(TCVRTutorialSoundManager.SEType.START);
        tween.ShowMissionStartText();

        yield return null;

        // ------- テレポート2（ゲームスタート位置まで帰る） -------
        currentPhase = TutorialPhase.TELEPORT_2;
        // Changes the phase without SwitchNextTutorial, so the TELEPORT_1 panel stays up while the
        // return-point objects are shown.
        ActivateTutorialObject(currentPhase);

        yield return null;
        // Reached when the return teleport completes.
        sound.Play(TCVRTutorialSoundManager.SEType.COMPLETE);

        // Shows child 9 of tutorialContents and hides child 8, the TELEPORT_1 panel, while the
        // COMPLETE objects replace the teleport ones.
        SwitchNextTutorial(TutorialPhase.TELEPORT_2);
        ActivateTutorialObject(TutorialPhase.COMPLETE);
        tween.StartMoveEmphasisExit();

        yield return null;

        // Set after the completion panel is dismissed, so the tips panel can still open; the next
        // plain OnProcess reaches the black blink and scene load below.
        isMissionTrying = true;
        processButton.SetActive(false);

        yield return null;

        // ------- おわり -------
        TCVRBlink.Instance.Blink(0.5f, 0.5f, Color.black, () =>
        {
            // 次のシーンへ遷移
            SceneManager.LoadScene(nextScene);
        });

        // Once past this yield the iterator ends, and further MoveNext calls return false without
        // effect.
        yield return null;
    }

    /// <summary>
    /// チュートリアルを次に切り替え
    /// </summary>
    /// <param name="phase">到達するTutorialPhase</param>
    void SwitchNextTutorial(TutorialPhase phase)
    {
        // Besides the panel, it resets the prompts for a fresh hold, with tapToNext on and
        // tapToSkip off.
        currentPhase = phase;
        processButton.SetActive(true);
        tween.ShowTutorialPanel(true);

        if(!tapToNext.activeSelf)
        {
            tapToNext.SetActive(true);
        }
        if(tapToSkip.activeSelf)
        {
            tapToSkip.SetActive(false);
        }

        // Only the previous child is hidden, so panels assume phases advance one step at a time;
        // INTRO at index 0 has no predecessor, hence the guard.
        if ((int)phase >= 1)
        {
            tutorialContents.GetChild((int)phase - 1).gameObject.SetActive(false);
        }
        tutorialContents.GetChild((int)phase).gameObject.SetActive(true);

        // The button is turned off and re-enabled by a Wait callback 0.1 s later, so it is
        // unusable for that moment after each switch.
        processButton.SetActive(false);
        StartCoroutine(Wait(0.1f, () =>
        {
            processButton.SetActive(true);
        }));
    }

    /// <summary>
    /// 指定時間待つコルーチン
    /// </summary>
    /// <param name="time">待ち時間</param>
    /// <param name="callback">処理後のコールバック</param>
    IEnumerator Wait(float time, UnityAction callback)
    {
        // Timed callback used here to re-enable the process button.
        yield return new WaitForSeconds(time);
        callback();
    }


    /// <summary>
    /// UI追従処理を判定
    /// </summary>
    void UIFollowing()
    {
        if (!isFollowing)
        {
            // Quaternion.Angle compares full rotations, so pitch and roll differences also count
            // toward the 25-degree threshold, though UIFollowingCoroutine copies only yaw.
            float angle = Quaternion.Angle(tcvr.playerCamera.transform.rotation, playerCanvas.rotation);
            if (angle > 25f || angle < -25f)
            {
                StartCoroutine(UIFollowingCoroutine());
            }
        }
    }

    /// <summary>
    /// 視線処理を判定
    /// </summary>
    void UpdateRaycast()
    {
        Vector3 dir = tcvr.playerCamera.transform.TransformDirection(Vector3.forward);
        RaycastHit hit;

        // Ray from the camera along its forward axis, limited to 10 units.
        bool isHit = Physics.Raycast(
            tcvr.playerCamera.transform.position, dir, out hit, 10f);

        if (isHit)
        {
            // Targets are recognised by collider name only, so any collider named GazeTarget
            // counts.
            if (hit.collider.name == "GazeTarget")
            {
                if (!isGazing)
                {
                    isGazing = true;
                    sound.Play(TCVRTutorialSoundManager.SEType.GAZE);
                }

                // After 0.25 s of gaze the ring's scale is 0.75; it nears 0 at one second, when
                // GazeAction fires.
                if (gazeTimer < fixedGazeTime)
                {
                    gazeTimer += Time.deltaTime;

                    if (!gazeLoop.gameObject.activeSelf)
                    {
                        gazeLoop.gameObject.SetActive(true);
                    }
                    float s = fixedGazeTime - gazeTimer;
                    gazeLoop.localScale = new Vector3(s, s, s);
                    // The ring sits on the target and is turned to face the camera.
                    gazeLoop.position = hit.collider.transform.position;
                    gazeLoop.LookAt(tcvr.playerCamera.transform.position);
                }
                else
                {
                    // GazeAction deactivates the target, so the next frame's ray misses it and the
                    // else branches reset the gaze state.
                    GazeAction(hit.collider.gameObject);
                }
            }
            else
            {
                // Looking at any other collider cancels the gaze and restarts its timer.
                if (isGazing)
                {
                    gazeTimer = 0f;
                    isGazing = false;
                    sound.StopGazeSound();
                }
                if (gazeLoop.gameObject.activeSelf)
                {
                    gazeLoop.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // A ray that hits nothing resets the same state.
            gazeTimer = 0f;
            isGazing = false;
            sound.StopGazeSound();
            if (gazeLoop.gameObject.activeSelf)
            {
                gazeLoop.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ゲイズ達成後の処理
    /// </summary>
    /// <param name="gazeTarget">見つめられた対象</param>
    void GazeAction(GameObject gazeTarget)
    {
        gazeTarget.SetActive(false);
        // The mission flag is cleared before the effect, so the later OnProcess from ClearEffect
        // hides the tutorial panel before advancing, unless the tips panel is open.
        isMissionTrying = false;
        tween.ShowHelp(false);
        ClearEffect(gazeTarget.transform, true);
    }

    /// <summary>
    /// 外部から呼び出せるクリアエフェクト管理メソッド
    /// </summary>
    /// <param name="target">エフェクトをかけるオブジェクト</param>
    /// <param name="isClear">Trueであれば成功演出，FalseであればOK演出</param>
    public void ClearEffect(Transform target, bool isClear)
    {
        // SE
        if (isClear) sound.Play(TCVRTutorialSoundManager.SEType.SUCCESS);
        else sound.Play(TCVRTutorialSoundManager.SEType.OK);

        // OnProcess runs only after the effect's fade-out, about 1.85 s later: 0.1 s fade-in, 1.5
        // s delay, 0.25 s fade-out.
        tween.ShowClearEffect(target, isClear, () =>
        {
            OnProcess();
        });
    }

    /// <summary>
    /// 指定のTutorialPhaseに対するオブジェクトを表示状態にし
    /// その他のTutorialPhaseオブジェクトは非アクティベートにする
    /// </summary>
    /// <param name="phase">アクティベートしたいTutorialPhase</param>
    void ActivateTutorialObject(TutorialPhase phase)
    {
        // Entries of other phases are deactivated only if currently active.
        for(int i = 0; i < tutorialObjects.Length; i++)
        {
            var data = tutorialObjects[i];
            if(data.phase == phase)
            {
                data.obj.SetActive(true);
                if (data.appearPosition != null)
                {
                    // 指定位置へ移動
                    data.obj.transform.position = data.appearPosition.position;
                    data.obj.transform.rotation = data.appearPosition.rotation;
                }
            }
            else
            {
                if(data.obj.activeSelf)
                {
                    data.obj.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// UI追従処理コルーチン
    /// </summary>
    IEnumerator UIFollowingCoroutine()
    {
        // Captures the head rotation once, so the canvas eases toward that snapshot, not the live
        // head.
        isFollowing = true;
        float progress = 0f;
        Quaternion headRot =  tcvr.playerCamera.transform.rotation;
        Quaternion uiRot = playerCanvas.rotation;
        while (progress <= 1f)
        {
            // Slerping from the latest uiRot with a growing t closes more of the remaining gap
            // each physics step; progress rises by the frame delta until it passes 1, and applying
            // only yaw keeps the canvas upright.
            uiRot = Quaternion.Slerp(uiRot, headRot, progress);
            progress += Time.deltaTime;
            playerCanvas.eulerAngles =
                new Vector3(0f, uiRot.eulerAngles.y, 0f);
            yield return new WaitForFixedUpdate();
        }
        isFollowing = false;
    }

    /// <summary>
    /// タッチ時間を更新
    /// </summary>
    void UpdateTouchTime()
    {
        // The hold counts only while touched and not yet used; for example, after 0.5 s the
        // visible gauge reads 0.5.
        if (isTouched && !isProcessed)
        {
            touchHoldTime += Time.deltaTime;
            if (touchHoldTime < fixedProcessTime)
            {
                if (tapToNext.activeSelf)
                {
                    nextProgress.fillAmount = touchHoldTime / fixedProcessTime;
                }
                if (tapToSkip.activeSelf)
                {
                    skipProgress.fillAmount = touchHoldTime / fixedProcessTime;
                }
            }
            else
            {
                // At fixedProcessTime the gauges reset and isProcessed blocks repeats until the
                // finger lifts.
                nextProgress.fillAmount = 0f;
                skipProgress.fillAmount = 0f;
                touchHoldTime = 0f;
                isProcessed = true;
                // The skip sound plays when the hold completed with the tips panel open.
                if (isTipsPanelShowed)
                {
                    sound.Play(TCVRTutorialSoundManager.SEType.SKIP);
                }
                else
                {
                    sound.Play(TCVRTutorialSoundManager.SEType.DECISION);
                }
                OnProcess();
            }
        }
    }

    /// <summary>
    /// チュートリアルオブジェクトたちをすべて非アクティベート
    /// </summary>
    private void AllDisableTutorialObjects()
    {
        for (int i = 0; i < tutorialObjects.Length; i++)
        {
            tutorialObjects[i].obj.SetActive(false);
        }
    }

    /// <summary>
    /// 外部から呼び出せる次のステップに進むためのメソッド
    /// </summary>
    public void OnProcess()
    {
        // Three ways forward: with the tips panel open it hides all tutorial objects and the
        // panel, then advances, or loads nextScene with a white blink from TELEPORT_1 on; outside
        // a mission it hides the tutorial panel and advances after that 0.5 s tween; during a
        // mission it advances at once.
        if (isTipsPanelShowed)
        {
            AllDisableTutorialObjects();
            tween.ShowTipsPanel(false, delegate
            {
                // テレポート以降のプロセスであれば
                if ((int)currentPhase >= (int)TutorialPhase.TELEPORT_1)
                {
                    TCVRBlink.Instance.Blink(0.5f, 0.5f, Color.white, () =>
                    {
                        // 次のシーンへ遷移
                        SceneManager.LoadScene(nextScene);
                    });
                }
                else
                {
                    // プロセスを進める
                    stepPhase.MoveNext();
                }
            });
        }
        else if (!isMissionTrying)
        {
            tween.ShowTutorialPanel(false, delegate
            {
                stepPhase.MoveNext();
            });
        }
        else
        {
            stepPhase.MoveNext();
        }
        // The flags are cleared right away, before any delayed callback runs MoveNext, which may
        // set isMissionTrying again.
        isMissionTrying = false;
        isTipsPanelShowed = false;
        tween.ShowHelp(false);
    }

    /// <summary>
    /// Scene内ボタンのタッチ割り当て用
    /// ボタンを保持している間進行度ゲージを進める
    /// </summary>
    public void OnTouchPress()
    {
        // Only marks the touch; UpdateTouchTime does the timing each frame.
        if (!isTouched)
        {
            isTouched = true;
        }
    }

    /// <summary>
    /// Scene内ボタンのタッチ割り当て用２
    /// 指を離したら進行度を戻す
    /// </summary>
    public void OnTouchRelease()
    {
        // Releasing resets the gauge and hold state and re-enables the process button, including
        // during missions where StepPhase had hidden it.
        isProcessed = false;
        isTouched = false;
        nextProgress.fillAmount = 0f;
        skipProgress.fillAmount = 0f;
        touchHoldTime = 0f;

        processButton.SetActive(true);
    }
}
