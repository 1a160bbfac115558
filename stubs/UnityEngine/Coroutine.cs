// Stand-in for UnityEngine.Coroutine: a running coroutine and the scheduler that resumes it by what it yielded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private const int WaitNextFrame = 0;
        private const int WaitSeconds = 1;
        private const int WaitEndOfFrame = 2;
        private const int WaitCoroutine = 3;
        private const int WaitAsync = 4;

        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static long updatePhase;
        private static long endOfFramePhase;

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        private readonly List<IEnumerator> stack = new List<IEnumerator>();
        private List<Coroutine> waiters;
        private int waitKind;
        private long waitPhase;
        private double waitUntil;
        private AsyncOperation waitOperation;
        private bool stepping;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Add(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            running.Add(co);
            co.Step();
            return co;
        }

        internal void Stop()
        {
            if (finished)
            {
                return;
            }
            Finish();
        }

        private void Finish()
        {
            finished = true;
            stack.Clear();
            if (waiters == null)
            {
                return;
            }
            List<Coroutine> toResume = waiters;
            waiters = null;
            for (int i = 0; i < toResume.Count; i++)
            {
                Coroutine w = toResume[i];
                if (!w.finished && w.waitKind == WaitCoroutine)
                {
                    w.waitKind = WaitNextFrame;
                    w.Step();
                }
            }
        }

        private bool OwnerAlive()
        {
            return !owner.destroyed && owner.gameObjectRef != null && owner.gameObjectRef.activeInHierarchy;
        }

        private void Step()
        {
            if (stepping)
            {
                return;
            }
            stepping = true;
            try
            {
                while (!finished)
                {
                    if (!OwnerAlive())
                    {
                        Finish();
                        return;
                    }
                    IEnumerator top = stack[stack.Count - 1];
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finish();
                        return;
                    }
                    if (finished)
                    {
                        return;
                    }
                    if (!more)
                    {
                        stack.RemoveAt(stack.Count - 1);
                        if (stack.Count == 0)
                        {
                            Finish();
                            return;
                        }
                        continue;
                    }
                    object yielded = top.Current;
                    IEnumerator nested = yielded as IEnumerator;
                    if (nested != null)
                    {
                        stack.Add(nested);
                        continue;
                    }
                    SetWait(yielded);
                    return;
                }
            }
            finally
            {
                stepping = false;
            }
        }

        private void SetWait(object yielded)
        {
            waitOperation = null;
            waitPhase = updatePhase;
            if (yielded is WaitForSeconds)
            {
                waitKind = WaitSeconds;
                waitUntil = (Time.inFixedStep ? Time.fixedTimeD : Time.timeD) + ((WaitForSeconds)yielded).seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                waitKind = WaitEndOfFrame;
                waitPhase = endOfFramePhase;
            }
            else if (yielded is Coroutine)
            {
                Coroutine other = (Coroutine)yielded;
                if (other.finished || other == this)
                {
                    waitKind = WaitNextFrame;
                }
                else
                {
                    waitKind = WaitCoroutine;
                    if (other.waiters == null)
                    {
                        other.waiters = new List<Coroutine>();
                    }
                    other.waiters.Add(this);
                }
            }
            else if (yielded is AsyncOperation)
            {
                waitKind = WaitAsync;
                waitOperation = (AsyncOperation)yielded;
            }
            else
            {
                waitKind = WaitNextFrame;
            }
        }

        internal static void RunUpdatePhase()
        {
            updatePhase++;
            running.RemoveAll(c => c.finished);
            Coroutine[] snapshot = running.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Coroutine co = snapshot[i];
                if (co.finished || co.stepping)
                {
                    continue;
                }
                if (!co.OwnerAlive())
                {
                    co.Finish();
                    continue;
                }
                if (co.waitPhase >= updatePhase)
                {
                    continue;
                }
                bool ready;
                switch (co.waitKind)
                {
                    case WaitNextFrame:
                        ready = true;
                        break;
                    case WaitSeconds:
                        ready = Time.timeD + 1e-6 >= co.waitUntil;
                        break;
                    case WaitAsync:
                        ready = co.waitOperation.isDone;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                {
                    co.Step();
                }
            }
        }

        internal static void RunEndOfFramePhase()
        {
            endOfFramePhase++;
            Coroutine[] snapshot = running.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Coroutine co = snapshot[i];
                if (co.finished || co.stepping || co.waitKind != WaitEndOfFrame || co.waitPhase >= endOfFramePhase)
                {
                    continue;
                }
                co.Step();
            }
        }

        internal static void ResetAll()
        {
            for (int i = 0; i < running.Count; i++)
            {
                running[i].finished = true;
            }
            running.Clear();
            updatePhase = 0;
            endOfFramePhase = 0;
        }
    }
}
