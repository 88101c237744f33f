using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine;

[System.Serializable]
public class FacialPlayableAsset : PlayableAsset
{
    public TimelinePlayableBehaviour.BehaviourType behaviourType;

    public enum EmotionType
    {
        // 笑顔 その1
        Smile1,

        // 笑顔 その2
        Smile2,

        // 怒り その1
        Anger1,

        // 怒り その2
        Anger2,

        // 悲しみ その1
        Sad1,

        // 悲しみ その2
        Sad2,

        Mousou1,

        Mousou2,

        Jito1,

        Jito2,

        Jito3,

        Jito4,

        Jito5,

        CloseA1,

        CloseA2,

        CloseA3,

        CloseA4,

        CloseA5,

        CloseA6,

        CloseA7,

        CloseA8,

        // ビックリ その1
        Supprise1,

        // ビックリ その2
        Supprise2,

        // ビックリ その3
        Supprise3,

        // ビックリ その4
        Supprise4,

        // ビックリ その5
        Supprise5,

        // ビックリ その6
        Supprise6,

        // ビックリ その7
        Supprise7,

        // 微笑む その1
        SmileClose1,

        // 微笑む その2
        SmileClose2,

        // 微笑む その3
        SmileClose3,

        // 微笑む その4
        SmileClose4,

        // 微笑む その5
        SmileClose5,

        // 微笑む その6
        SmileClose6,

        // 微笑む その7
        SmileClose7,

        // 微笑む その8
        SmileClose8,
        Add = 99
    }

    public EmotionType emotionType;

    [Tooltip("*追加で表情付けが必要になった場合のみ設定(通常は-1)")]
    public int emotionTypeIndex = -1;

    // Playable
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        var playable = new TimelinePlayableBehaviour();
        playable.behaviourType = behaviourType;
        if (emotionTypeIndex < 0)
        {
            playable.emotionIndex = (int)emotionType;
        }
        else
        {
            playable.emotionIndex = emotionTypeIndex;
        }
        
        return ScriptPlayable<TimelinePlayableBehaviour>.Create(graph, playable);
    }
}
