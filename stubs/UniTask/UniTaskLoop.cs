// Small working replacement for UniTask's player-loop runner: pending waits and continuations posted to the
// main thread, run by FrameRunner once per frame (RunPending) and only then, as in UniTask.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskLoop
    {
        private sealed class Wait
        {
            public Promise Promise;
            public Func<bool> IsDue;
            public CancellationToken Token;
        }

        private static readonly List<Wait> s_Waits = new();

        private static readonly ConcurrentQueue<Action> s_Posts = new();
        private static int s_MainThreadId = Environment.CurrentManagedThreadId;

        // The main thread is the one that runs the frames.
        internal static bool IsMainThread => Environment.CurrentManagedThreadId == s_MainThreadId;

        internal static UniTask WaitFor(Func<bool> isDue, CancellationToken token)
        {
            var promise = new Promise();
            if (token.IsCancellationRequested) promise.TrySetCanceled(token);
            else lock (s_Waits) s_Waits.Add(new Wait { Promise = promise, IsDue = isDue, Token = token });
            return new UniTask(promise);
        }

        internal static void Post(Action continuation) => s_Posts.Enqueue(continuation);

        internal static bool RunPosts()
        {
            bool any = false;
            while (s_Posts.TryDequeue(out Action a)) { any = true; a(); }
            return any;
        }

        // Resumes main-thread posts, then every wait that is cancelled or due (checked once per frame).
        public static void RunPending()
        {
            s_MainThreadId = Environment.CurrentManagedThreadId;
            RunPosts();
            Wait[] waits;
            lock (s_Waits) waits = s_Waits.ToArray();
            foreach (Wait w in waits)
            {
                bool cancel = w.Token.IsCancellationRequested, due = false;
                Exception error = null;
                if (!cancel)
                {
                    try { due = w.IsDue(); }
                    catch (Exception e) { error = e; }
                }
                if (!cancel && !due && error == null) continue;
                lock (s_Waits) s_Waits.Remove(w);
                if (cancel) w.Promise.TrySetCanceled(w.Token);
                else if (error != null) w.Promise.TrySetException(error);
                else w.Promise.TrySetResult();
            }
        }

        internal static void Reset()
        {
            lock (s_Waits) s_Waits.Clear();
            s_Posts.Clear();
            s_MainThreadId = Environment.CurrentManagedThreadId;
        }
    }
}
