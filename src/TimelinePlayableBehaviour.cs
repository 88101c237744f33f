/*
 * Shared Timeline behaviour that drives the character through lip sync, facial and Animator calls.
 * OnGraphStart finds the actor by a tag chosen from the active app title and caches its
 * components. Every later callback returns early unless that lookup succeeded. One-shot actions
 * (voice, emotion, reaction, end) fire in OnBehaviourPlay. Head look, blink and eye close are set
 * on play, while mouth shapes and motion are reapplied every frame in PrepareFrame;
 * OnBehaviourPause clears all of these. The facial, motion and voice assets each fill only the
 * fields their type uses.
 */
using UnityEngine.Playables;
using UnityEngine;

[System.Serializable]
public class TimelinePlayableBehaviour : PlayableBehaviour
{
    public BehaviourType behaviourType;

    public AudioClip voiceClip;

    public int emotionIndex;
    public int motionIndex;

    GameObject actor;
    FacialController facialController;
    UnityChanLipSync lipSync;
    Animator animator;

    /// <summary>
    /// Set to true only when the tag lookup finds an actor and never reset, so a missing actor
    /// disables this behaviour for the whole graph run.
    /// </summary>
    bool initilized;

    /// <summary>
    /// Written and logged in PrepareFrame; nothing else reads it.
    /// </summary>
    int playingMotionIndex = -1;

    public override void OnGraphStart(Playable playable)
    {
        // The default matches SagiriCasual, so a title with no case still searches for that tag.
        string tagName = "SagiriCasual";
        switch (AppBuildSettings.ActiveTitle)
        {
            case AppBuildSettings.AppTitleList.SagiriCasual:
                tagName = "SagiriCasual";
                break;
            case AppBuildSettings.AppTitleList.SagiriSwim:
                tagName = "SagiriSwim";
                break;
            case AppBuildSettings.AppTitleList.ElfSwim:
                tagName = "ElfSwim";
                break;
        }

        // アプリタイトルに対応するキャラクターをタグで探す
        actor = GameObject.FindGameObjectWithTag(tagName);

        if (actor != null)
        {
            // リップシンクのスクリプトを取得
            lipSync = actor.GetComponent<UnityChanLipSync>();

            // 表情・視線
            facialController = actor.GetComponent<FacialController>();
            animator = actor.GetComponent<Animator>();

            initilized = true;
        }
        else if (Application.isPlaying)
        {
            Debug.Log("アプリタイトルに対応するキャラクタータグが見つかりません。");
        }
    }

    public override void OnGraphStop(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (!initilized)
        {
            return;
        }

        switch (behaviourType)
        {
            // ボイス
            case BehaviourType.Voice:

                // Stopping first cuts off any voice still playing before the new clip starts.
                lipSync.Stop();
                lipSync.Play(voiceClip);

                break;

            // 表情
            case BehaviourType.Emotion:

                // emotionIndex is either the EmotionType position or the override index set in
                // FacialPlayableAsset.
                facialController.SetEmition(emotionIndex);

                break;

            // 視線
            case BehaviourType.HeadLook:

                // Head look is switched off with false while the clip plays and switched back on
                // with true in OnBehaviourPause.
                facialController.SetHeadLookTarget(false);

                break;

            // 瞬き
            case BehaviourType.Blink:

                facialController.EyeBlink(true);

                break;

            // 目を閉じる
            case BehaviourType.EyeClose:

                facialController.EyeClose(true);

                break;

            // リアクション
            case BehaviourType.Reaction:

                animator.SetTrigger("REACTION");

                break;

            // 最後
            case BehaviourType.End:

                // Ends the timeline on whichever alarm controller the scene holds, trying Alerm
                // first and falling back to VGElfAlerm.
                Alerm alerm = (Alerm)Object.FindObjectOfType(typeof(Alerm));

                if (alerm == null)
                {
                    VGElfAlerm vgAlerm= (VGElfAlerm)Object.FindObjectOfType(typeof(VGElfAlerm));
                    vgAlerm.EndTimeline();
                }
                else
                {
                    alerm.EndTimeline();
                }

                break;
        }
    }

    /// <summary>
    /// Timeline also calls this when a clip finishes, so each held state set during play is
    /// reverted here.
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (!initilized)
        {
            return;
        }

        switch (behaviourType)
        {
            // 視線
            case BehaviourType.HeadLook:

                facialController.SetHeadLookTarget(true);

                break;

            // 瞬き
            case BehaviourType.Blink:

                facialController.EyeBlink(false);

                break;

            // 目を閉じる
            case BehaviourType.EyeClose:

                facialController.EyeClose(false);

                break;

            // 口 : 大きい
            case BehaviourType.LargeMouth:

                facialController.SetMouth(false);

                break;

            // 口 : にっこり
            case BehaviourType.SmileMouth:

                facialController.SetSmile(false);

                break;

            // モーション
            case BehaviourType.Motion:

                // -1 resets the MOTION parameter when the motion clip stops.
                animator.SetInteger("MOTION", -1);

                break;
        }
    }

    public override void PrepareFrame(Playable playable, FrameData info)
    {
        if (!initilized)
        {
            return;
        }

        if (facialController == null)
        {
            return;
        }

        // 口 : 大きい
        if (behaviourType == TimelinePlayableBehaviour.BehaviourType.LargeMouth)
        {
            facialController.SetMouth(true);
        }

        // 口 : にっこり
        if (behaviourType == TimelinePlayableBehaviour.BehaviourType.SmileMouth)
        {
            facialController.SetSmile(true);
        }

        if (behaviourType == TimelinePlayableBehaviour.BehaviourType.Motion)
        {
            // Reapplied every frame while the clip is active, so MOTION keeps the clip's index for
            // its whole length.
            animator.SetInteger("MOTION", motionIndex);
            playingMotionIndex = motionIndex;

            Debug.Log("in : " + playingMotionIndex);
        }
    }

    // タイプ
    public enum BehaviourType
    {
        /// <summary>
        /// Unity serializes these as integer values in clip assets, so inserting or reordering
        /// entries would change what existing clips do.
        /// </summary>
        Voice,
        Emotion,
        HeadLook,
        Blink,
        EyeClose,
        LargeMouth,
        End,
        SmileMouth,

        Motion,

        Reaction
    }
}
