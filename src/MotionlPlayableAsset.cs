/*
 * Timeline clip asset that creates a TimelinePlayableBehaviour carrying the chosen behaviour type
 * and the motion enum as an integer, where M1 gives 0 and M7 gives 6.
 */
using UnityEngine.Playables;
using UnityEngine;

[System.Serializable]
public class MotionlPlayableAsset : PlayableAsset
{
    public TimelinePlayableBehaviour.BehaviourType behaviourType;

    // Playable
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        var playable = new TimelinePlayableBehaviour();
        playable.behaviourType = behaviourType;
        playable.motionIndex = (int)motionType;

        return ScriptPlayable<TimelinePlayableBehaviour>.Create(graph, playable);
    }

    public enum MotionType
    {
        M1,M2,M3,M4,M5,M6,M7
    }

    public MotionType motionType;
}
