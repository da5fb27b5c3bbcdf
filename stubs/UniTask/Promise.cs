// Small working replacement for UniTask (Cysharp.Threading.Tasks): the completion core behind UniTask/UniTask<T>.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    internal class Promise
    {
        private readonly object m_Lock = new();
        private List<Action> m_Continuations;
        private ExceptionDispatchInfo m_Error;
        private volatile int m_State; // 0 pending, 1 succeeded, 2 faulted, 3 canceled

        public bool IsCompleted => m_State != 0;

        protected bool Complete(int state, ExceptionDispatchInfo error)
        {
            List<Action> run;
            lock (m_Lock)
            {
                if (m_State != 0) return false;
                m_Error = error;
                m_State = state;
                run = m_Continuations;
                m_Continuations = null;
            }
            if (run != null) foreach (Action a in run) a();
            return true;
        }

        public bool TrySetResult() => Complete(1, null);

        public bool TrySetException(Exception e) =>
            e is OperationCanceledException ? Complete(3, ExceptionDispatchInfo.Capture(e)) : Complete(2, ExceptionDispatchInfo.Capture(e));

        public bool TrySetCanceled(CancellationToken token) => Complete(3, ExceptionDispatchInfo.Capture(new OperationCanceledException(token)));

        public void OnCompleted(Action continuation)
        {
            lock (m_Lock)
            {
                if (m_State == 0)
                {
                    (m_Continuations ??= new List<Action>()).Add(continuation);
                    return;
                }
            }
            continuation();
        }

        // Blocking wait: on the main thread, continuations posted back to it keep running meanwhile.
        public void ThrowIfFailed()
        {
            // A pending task is waited on here for up to 30 s, running main-thread posts
            // meanwhile, whereas UniTask throws InvalidOperationException when a result is read
            // before completion.
            if (m_State == 0)
            {
                var clock = Stopwatch.StartNew();
                var done = new ManualResetEventSlim();
                OnCompleted(done.Set);
                while (!done.Wait(UniTaskLoop.IsMainThread && UniTaskLoop.RunPosts() ? 0 : 1))
                {
                    if (clock.Elapsed > TimeSpan.FromSeconds(30))
                        throw new TimeoutException("UniTask did not complete; frame waits need FrameRunner.Step.");
                }
            }
            m_Error?.Throw();
        }
    }

    internal sealed class Promise<T> : Promise
    {
        public T Result;

        public bool TrySetResult(T result)
        {
            Result = result;
            return TrySetResult();
        }
    }
}
