// Stand-in for Unity's coroutines and yield instructions (engine stand-in; no Unity here).
// A routine runs to its first yield at once, then resumes after Update on the frames it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeAt;
        internal bool Finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        /// <summary>Whether what the routine last yielded lets it go on this frame.</summary>
        internal bool Ready()
        {
            switch (waitingFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= resumeAt;
                case Coroutine other: return other.Finished;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        internal void Step()
        {
            waitingFor = null;
            while (stack.Count > 0 && !Finished)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (Finished) return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = yielded;
                if (yielded is WaitForSeconds wait) resumeAt = Time.time + wait.Seconds;
                else if (yielded is WaitForSecondsRealtime real) resumeAt = Time.realtimeSinceStartup + real.waitTime;
                return;
            }
            Finish();
        }

        private void Finish()
        {
            Finished = true;
            World.Current.Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Ready treats this yield like null, so the routine resumes on the same schedule as yield
    /// return null, not at the end of the current frame as in Unity.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Ready treats this yield like null, so the routine resumes after Update with the others, not
    /// after FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>A load or unload that finishes over frames; progress stops at 0.9 while activation is held.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// This is a plain event, so a handler added after Complete has run is never called; Unity
        /// calls a handler registered after completion straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        /// <summary>The owner advances it each frame and finishes it here.</summary>
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
