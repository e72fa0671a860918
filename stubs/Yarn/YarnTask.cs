// Stand-in for Yarn Spinner 3's YarnTask (no Yarn here): an awaitable that never uses threads.
// Continuations run synchronously when what they wait for completes; timed waits are polled once
// a frame by the dialogue runners' Update, so waiting presenters advance as the host steps frames.
// A wait whose token is cancelled completes early instead of throwing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Yarn.Unity
{
    [AsyncMethodBuilder(typeof(YarnTaskMethodBuilder))]
    public readonly struct YarnTask
    {
        internal readonly Promise Source;

        internal YarnTask(Promise source)
        {
            Source = source;
        }

        public static YarnTask CompletedTask => default;

        public bool IsCompleted => Source == null || Source.Done;

        public Awaiter GetAwaiter() => new Awaiter(Source);

        /// <summary>Completes on the first frame the predicate is true (at once if it already is).</summary>
        public static YarnTask WaitUntil(Func<bool> predicate, CancellationToken token = default)
        {
            if (predicate() || token.IsCancellationRequested) return CompletedTask;
            var promise = new Promise();
            token.Register(() => promise.Complete());
            Pump.Waits.Add((predicate, promise));
            return new YarnTask(promise);
        }

        /// <summary>Completes as soon as the token is cancelled.</summary>
        public static YarnTask WaitUntilCanceled(CancellationToken token)
        {
            if (token.IsCancellationRequested) return CompletedTask;
            var promise = new Promise();
            token.Register(() => promise.Complete());
            return new YarnTask(promise);
        }

        /// <summary>Waits that many milliseconds of unscaled frame time.</summary>
        public static YarnTask Delay(int milliseconds, CancellationToken token = default)
        {
            float end = Time.realtimeSinceStartup + milliseconds / 1000f;
            return WaitUntil(() => Time.realtimeSinceStartup >= end - 0.0001f, token);
        }

        public static YarnTask WhenAll(IEnumerable<YarnTask> tasks)
        {
            List<YarnTask> pending = tasks.Where(t => !t.IsCompleted || t.Source?.Error != null).ToList();
            if (pending.Count == 0) return CompletedTask;
            var all = new Promise();
            int left = pending.Count;
            foreach (YarnTask task in pending)
            {
                task.Source.OnDone(() =>
                {
                    if (--left == 0) all.Complete(pending.Select(t => t.Source.Error).FirstOrDefault(e => e != null));
                });
            }
            return new YarnTask(all);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Promise source;

            internal Awaiter(Promise source)
            {
                this.source = source;
            }

            public bool IsCompleted => source == null || source.Done;

            public void GetResult()
            {
                if (source?.Error != null) throw source.Error;
            }

            public void OnCompleted(Action continuation)
            {
                if (source == null) continuation();
                else source.OnDone(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }

        internal sealed class Promise
        {
            private Action continuations;
            public bool Done;
            public Exception Error;

            public void Complete(Exception error = null)
            {
                if (Done) return;
                Done = true;
                Error = error;
                Action run = continuations;
                continuations = null;
                run?.Invoke();
            }

            public void OnDone(Action continuation)
            {
                if (Done) continuation();
                else continuations += continuation;
            }
        }

        /// <summary>The waits polled once a frame.</summary>
        internal static class Pump
        {
            internal static readonly List<(Func<bool> ready, Promise promise)> Waits = new List<(Func<bool>, Promise)>();
            private static int lastFrame = -1;

            static Pump() => Host.OnReset(() =>
            {
                Waits.Clear();
                lastFrame = -1;
            });

            internal static void Poll()
            {
                if (Time.frameCount == lastFrame) return;
                lastFrame = Time.frameCount;
                foreach (var wait in Waits.ToList())
                {
                    if (wait.promise.Done)
                    {
                        Waits.Remove(wait);
                        continue;
                    }
                    bool ready;
                    Exception error = null;
                    try
                    {
                        ready = wait.ready();
                    }
                    catch (Exception e)
                    {
                        ready = true;
                        error = e;
                    }
                    if (!ready) continue;
                    Waits.Remove(wait);
                    wait.promise.Complete(error);
                }
            }
        }
    }

    /// <summary>Lets `async YarnTask` methods compile; the method runs on the caller's thread.</summary>
    public struct YarnTaskMethodBuilder
    {
        private YarnTask.Promise promise;
        private IAsyncStateMachine box;

        public static YarnTaskMethodBuilder Create() => default;

        public YarnTask Task => new YarnTask(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) => box = stateMachine;

        public void SetResult() => promise?.Complete();

        public void SetException(Exception exception)
        {
            promise ??= new YarnTask.Promise();
            promise.Complete(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(Box(ref stateMachine).MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(Box(ref stateMachine).MoveNext);
        }

        /// <summary>The one heap copy of the state machine, shared by the promise's caller and every resume.</summary>
        private IAsyncStateMachine Box<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (box != null) return box;
            promise ??= new YarnTask.Promise();
            IAsyncStateMachine boxed = stateMachine;
            boxed.SetStateMachine(boxed);
            box = boxed;
            return boxed;
        }
    }
}
