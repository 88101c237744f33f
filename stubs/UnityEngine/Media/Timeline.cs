// Stand-in for Unity's Timeline: TimelineAsset (clips the Host adds) played by PlayableDirector; exposed references.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
    }

    // The Host sets the referenced object as defaultValue; a reference resolves to it.
    public struct ExposedReference<T> where T : Object
    {
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver) => defaultValue as T;
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        internal class Clip
        {
            public PlayableAsset asset;
            public double start;
            public double duration;
        }

        internal readonly List<Clip> clips = new List<Clip>();

        // Host-side: a clip of `asset` from `start` for `duration` seconds.
        public void AddClip(PlayableAsset asset, double start, double duration)
        {
            clips.Add(new Clip { asset = asset, start = start, duration = duration });
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (Clip c in clips)
                {
                    end = System.Math.Max(end, c.start + c.duration);
                }
                return end;
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => default;
    }
}
