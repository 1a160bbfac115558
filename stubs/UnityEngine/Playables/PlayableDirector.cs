// Stand-in for UnityEngine.Playables.PlayableDirector: keeps its asset, graph, time, state, bindings and exposed references; it does not evaluate the timeline.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        private PlayableGraph graph;
        private Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        private Dictionary<string, Object> references = new Dictionary<string, Object>();

        public PlayableAsset playableAsset { get; set; }

        public double time { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public PlayableGraph playableGraph
        {
            get { return graph; }
        }

        /// <summary>
        /// Play here only rebuilds the graph when it is not valid and marks the graph and the state
        /// as playing, so time never advances and no binding is applied, whereas Unity's director
        /// evaluates its timeline each frame.
        /// </summary>
        public void Play()
        {
            if (!graph.IsValid())
            {
                RebuildGraph();
            }
            graph.Play();
            state = PlayState.Playing;
        }

        public void RebuildGraph()
        {
            bool wasPlaying = graph.IsValid() && graph.IsPlaying();
            if (graph.IsValid())
            {
                graph.Destroy();
            }
            graph = PlayableGraph.Create(name);
            graph.SetResolver(this);
            if (playableAsset != null)
            {
                playableAsset.CreatePlayable(graph, gameObject);
            }
            if (wasPlaying)
            {
                graph.Play();
            }
        }

        public Object GetGenericBinding(Object key)
        {
            Object value;
            return key != null && bindings.TryGetValue(key, out value) ? value : null;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
            {
                bindings[key] = value;
            }
        }

        public void SetReferenceValue(string id, Object value)
        {
            references[id ?? string.Empty] = value;
        }

        public Object GetReferenceValue(string id, out bool idValid)
        {
            Object value;
            idValid = references.TryGetValue(id ?? string.Empty, out value);
            return value;
        }
    }
}
