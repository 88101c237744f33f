/*
 * Timeline clip asset that creates a TitlePlayableBehaviour with the chosen phase and the scene
 * director resolved from its exposed reference. If the reference is unresolved, the behaviour
 * searches the scene for a director instead.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class TitlePlayableAsset : PlayableAsset
{
    public TitlePlayableBehaviour.Phase phase;
    public ExposedReference<Top> sceneDirector;

    // Playable
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        var playable = new TitlePlayableBehaviour();
        playable.phase = phase;
        playable.sceneDirector = sceneDirector.Resolve(graph.GetResolver());

        return ScriptPlayable<TitlePlayableBehaviour>.Create(graph, playable);
    }
}
