/*
 * Title timeline behaviour whose End phase calls OpenRoomDoor on the scene director when its clip
 * starts; the Start and Logo phases do nothing. If no director was resolved, OnGraphStart searches
 * the scene for a Top. If none exists, it sets unUsed, and every callback then returns early.
 */
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.Timeline;

[System.Serializable]
public class TitlePlayableBehaviour : PlayableBehaviour
{
    public Phase phase;
    public Top sceneDirector;

    /// <summary>
    /// Set only in OnGraphStart and never cleared, so one failed lookup silences this behaviour for
    /// the rest of the graph.
    /// </summary>
    bool unUsed;

    public override void OnGraphStart(Playable playable)
    {
        if (sceneDirector == null)
        {
            // Fallback for an unset exposed reference: the first Top found in the scene is used.
            sceneDirector = Object.FindObjectOfType<Top>();

            if (sceneDirector == null)
            {
                unUsed = true;
            }
        }
    }

    public override void OnGraphStop(Playable playable)
    {
        if (unUsed)
        {
            return;
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (unUsed)
        {
            return;
        }

        switch (phase)
        {
            case Phase.Start:

                break;

            case Phase.Logo:

                break;

            case Phase.End:

                sceneDirector.OpenRoomDoor();

                break;
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (unUsed)
        {
            return;
        }
    }

    public override void PrepareFrame(Playable playable, FrameData info)
    {
        if (unUsed)
        {
            return;
        }
    }

    public enum Phase
    {
        Start, Logo, End
    }
}
