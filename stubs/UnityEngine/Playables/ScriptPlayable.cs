// Stand-in for UnityEngine.Playables.ScriptPlayable<T>: a playable that owns a PlayableBehaviour of type T.
using System;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Wraps a handle whose node holds a new T, calling its OnPlayableCreate on Create; casting a
    /// Playable throws if its node holds another type.
    /// </summary>
    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        private PlayableHandle handle;

        internal ScriptPlayable(PlayableHandle handle)
        {
            this.handle = handle;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            T behaviour = new T();
            var playable = new ScriptPlayable<T>(graph.CreateNode(behaviour, inputCount));
            behaviour.OnPlayableCreate(playable);
            return playable;
        }

        public PlayableHandle GetHandle()
        {
            return handle;
        }

        public T GetBehaviour()
        {
            return handle.node == null ? null : handle.node.behaviour as T;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable.handle);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            PlayableHandle playableHandle = playable.GetHandle();
            if (playableHandle.node != null && !(playableHandle.node.behaviour is T))
            {
                throw new InvalidCastException("Incompatible handle: cannot cast a Playable to ScriptPlayable<" + typeof(T).Name + ">.");
            }
            return new ScriptPlayable<T>(playableHandle);
        }
    }
}
