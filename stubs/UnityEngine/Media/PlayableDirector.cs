// Stand-in for Unity's PlayableDirector: plays a TimelineAsset's clips in game time (nothing is animated).
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;

        private class Clip
        {
            public Playable playable;
            public double start, end;
            public bool on;
        }

        private List<Clip> clips;
        private bool playing;
        private double currentTime;
        private double lastTime;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set => m_PlayableAsset = value;
        }

        public PlayableGraph playableGraph => new PlayableGraph { director = this };

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0;

        public PlayState state => playing ? PlayState.Playing : PlayState.Paused;

        /// <summary>
        /// Playback starts only through this method or PlayGraph, because the class has no Awake or
        /// OnEnable, while Unity's director plays on awake by default.
        /// </summary>
        public void Play() => PlayGraph();

        public void Evaluate()
        {
            Build();
            Process();
        }

        internal void PlayGraph()
        {
            Build();
            playing = true;
        }

        private void Build()
        {
            if (clips != null)
            {
                return;
            }
            clips = new List<Clip>();
            lastTime = -1;
            if (m_PlayableAsset is TimelineAsset timeline)
            {
                foreach (TimelineAsset.Clip c in timeline.clips)
                {
                    clips.Add(new Clip { playable = c.asset.CreatePlayable(playableGraph, gameObject), start = c.start, end = c.start + c.duration });
                }
            }
            foreach (Clip c in clips.ToArray())
            {
                c.playable.behaviour?.OnGraphStart(c.playable);
            }
        }

        // Plays, prepares and pauses clips for the current time; a clip jumped over in one step still plays once.
        private void Process()
        {
            List<Clip> graph = clips;
            FrameData info = new FrameData();
            double t = currentTime, last = lastTime;
            lastTime = t;
            foreach (Clip c in graph.ToArray())
            {
                if (clips != graph)
                {
                    return;
                }
                PlayableBehaviour b = c.playable.behaviour;
                bool inside = c.start <= t && t < c.end;
                if (!c.on && (inside || (c.start > last && c.end <= t)))
                {
                    c.on = true;
                    b?.OnBehaviourPlay(c.playable, info);
                }
                if (c.on)
                {
                    b?.PrepareFrame(c.playable, info);
                }
                if (c.on && !inside)
                {
                    c.on = false;
                    b?.OnBehaviourPause(c.playable, info);
                }
            }
        }

        private void Update()
        {
            if (!playing)
            {
                return;
            }
            currentTime += Time.deltaTime;
            if (currentTime < duration)
            {
                Process();
                return;
            }
            currentTime = duration;
            Process();
            List<Clip> graph = clips;
            if (!playing || graph == null)
            {
                return;
            }
            // End of the timeline (wrap mode None): the graph stops and time goes back to 0.
            clips = null;
            playing = false;
            currentTime = 0;
            foreach (Clip c in graph)
            {
                if (c.on)
                {
                    c.on = false;
                    c.playable.behaviour?.OnBehaviourPause(c.playable, new FrameData());
                }
            }
            foreach (Clip c in graph)
            {
                c.playable.behaviour?.OnGraphStop(c.playable);
            }
        }
    }
}
