// Stand-in for UnityEngine.Playables.PlayableGraph: owns playables and their resolver; it is never evaluated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        internal PlayableGraphData data;

        internal PlayableGraph(PlayableGraphData data)
        {
            this.data = data;
        }

        internal static PlayableGraph Create(string name)
        {
            return new PlayableGraph(new PlayableGraphData { name = name });
        }

        public bool IsValid()
        {
            return data != null && !data.destroyed;
        }

        public IExposedPropertyTable GetResolver()
        {
            return IsValid() ? data.resolver : null;
        }

        internal void SetResolver(IExposedPropertyTable value)
        {
            CheckValid();
            data.resolver = value;
        }

        public Playable GetRootPlayable(int index)
        {
            List<PlayableNode> roots = RootNodes();
            if (index < 0 || index >= roots.Count)
            {
                return Playable.Null;
            }
            return new Playable(new PlayableHandle(roots[index]));
        }

        internal bool IsPlaying()
        {
            return IsValid() && data.playing;
        }

        /// <summary>
        /// Play only sets a flag and nothing here ever calls PrepareFrame or ProcessFrame on a
        /// behaviour, unlike Unity, where a playing graph is evaluated each frame through its
        /// outputs.
        /// </summary>
        internal void Play()
        {
            CheckValid();
            data.playing = true;
        }

        internal void Destroy()
        {
            CheckValid();
            data.playing = false;
            foreach (PlayableNode node in data.nodes)
            {
                var behaviour = node.behaviour as PlayableBehaviour;
                if (behaviour != null)
                {
                    behaviour.OnPlayableDestroy(new Playable(new PlayableHandle(node)));
                }
                node.destroyed = true;
            }
            data.destroyed = true;
        }

        internal PlayableHandle CreateNode(object behaviour, int inputCount)
        {
            CheckValid();
            var node = new PlayableNode { graph = data, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++)
            {
                node.inputs.Add(null);
            }
            data.nodes.Add(node);
            return new PlayableHandle(node);
        }

        private List<PlayableNode> RootNodes()
        {
            var roots = new List<PlayableNode>();
            if (!IsValid())
            {
                return roots;
            }
            var inputs = new HashSet<PlayableNode>();
            foreach (PlayableNode node in data.nodes)
            {
                foreach (PlayableNode input in node.inputs)
                {
                    if (input != null)
                    {
                        inputs.Add(input);
                    }
                }
            }
            foreach (PlayableNode node in data.nodes)
            {
                if (!inputs.Contains(node))
                {
                    roots.Add(node);
                }
            }
            return roots;
        }

        private void CheckValid()
        {
            if (!IsValid())
            {
                throw new InvalidOperationException("This PlayableGraph is invalid. It has not been created or it has been destroyed.");
            }
        }
    }
}
