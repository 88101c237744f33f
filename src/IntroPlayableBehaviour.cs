/*
 * Timeline behaviour for the intro sequence: when its clip starts playing, only the ActorActivate
 * phase does anything, calling ActorActivate on the scene director supplied by IntroPlayableAsset.
 */
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.Timeline;

[System.Serializable]
public class IntroPlayableBehaviour : PlayableBehaviour
{
    public Phase phase;
    public Top sceneDirector;

    public override void OnGraphStart(Playable playable)
    {
    }

    public override void OnGraphStop(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        switch (phase)
        {
            case Phase.Start:
                break;
            case Phase.ActorActivate:
                // Runs once per clip start, not per frame, since it sits in OnBehaviourPlay.
                sceneDirector.ActorActivate();
                break;
            case Phase.End:
                break;
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
    }

    public override void PrepareFrame(Playable playable, FrameData info)
    {
    }

    public enum Phase
    {
        Start, ActorActivate, End
    }
}
