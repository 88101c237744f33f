/*
 * Timeline clip asset that creates a TimelinePlayableBehaviour holding the chosen behaviour type
 * and voice clip. With type Voice, the behaviour stops lip sync and plays this clip when the clip
 * starts.
 */
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.Timeline;

[System.Serializable]
public class VoicePlayableAsset : PlayableAsset
{
    public TimelinePlayableBehaviour.BehaviourType behaviourType;
    public AudioClip voiceClip;

    // Playable
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        var playable = new TimelinePlayableBehaviour();
        playable.voiceClip = voiceClip;
        playable.behaviourType = behaviourType;
        return ScriptPlayable<TimelinePlayableBehaviour>.Create(graph, playable);
    }
}
