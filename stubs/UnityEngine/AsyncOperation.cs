// Stand-in for UnityEngine.AsyncOperation: a background operation that a coroutine can wait for.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;
        private Action<AsyncOperation> completedHandlers;

        internal bool isDone
        {
            get { return IsDone(); }
        }

        public virtual float progress
        {
            get { return progressValue; }
        }

        /// <summary>
        /// This is only stored. Nothing here holds progress at 0.9 while it is false, as Unity
        /// does.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        internal virtual bool IsDone()
        {
            return done;
        }

        internal void Complete()
        {
            done = true;
            progressValue = 1f;
            RaiseCompleted();
        }

        internal void RaiseCompleted()
        {
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            if (handlers != null)
            {
                handlers(this);
            }
        }
    }
}
