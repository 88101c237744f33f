// Stand-in for Unity's Playables API (PlayableAsset, PlayableBehaviour, Playable, PlayableGraph, ScriptPlayable, FrameData).
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : Object
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => double.PositiveInfinity;
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
    }

    /// <summary>
    /// Empty here; Unity's FrameData carries values such as deltaTime and weight.
    /// </summary>
    public struct FrameData
    {
    }

    public struct Playable
    {
        internal PlayableBehaviour behaviour;
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private Playable playable;

        // Unity clones the template; here the given behaviour is the one that runs.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template = null)
        {
            // The graph argument is ignored here, whereas Unity creates the playable inside that
            // graph.
            return new ScriptPlayable<T> { playable = new Playable { behaviour = template ?? new T() } };
        }

        public static implicit operator Playable(ScriptPlayable<T> p) => p.playable;
    }

    public struct PlayableGraph
    {
        internal PlayableDirector director;

        public IExposedPropertyTable GetResolver() => director;

        public void Play() => director.PlayGraph();
    }

    public enum PlayState { Paused, Playing }
}
