/*
 * Timeline clip asset that builds an IntroPlayableBehaviour for each graph, copying the selected
 * phase and resolving the exposed scene director through the graph's resolver.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class IntroPlayableAsset : PlayableAsset
{
    public ExposedReference<Top> sceneDirector;
    public IntroPlayableBehaviour.Phase phase;

    // Playable
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        var playable = new IntroPlayableBehaviour();

        // The resolved object is handed over as is; the behaviour does no lookup of its own if
        // this comes back null.
        playable.sceneDirector = sceneDirector.Resolve(graph.GetResolver());
        playable.phase = phase;

        return ScriptPlayable<IntroPlayableBehaviour>.Create(graph, playable);
    }
}
