// Small working replacement for UniTask's player-loop runner: pending waits and continuations posted to the
// main thread, run by FrameRunner once per frame (RunPending). A post that no frame picks up while the frame
// loop is idle (for example a test awaiting a save) runs after 100 ms on its own, so an await never hangs.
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

        private sealed class Posted
        {
            public Action Action;
            public Timer Fallback; // held here so it is not collected
            public int Taken;

            public void Run()
            {
                if (Interlocked.Exchange(ref Taken, 1) != 0) return;
                Fallback?.Dispose();
                Action();
            }
        }

        private static readonly List<Wait> s_Waits = new();

        private static readonly ConcurrentQueue<Posted> s_Posts = new();
        private static int s_MainThreadId = Environment.CurrentManagedThreadId;
        private static long s_LastFrameTicks = Environment.TickCount64;

        private static bool FrameLoopIdle =>
            !UnityEngine.FrameRunner.InFrame && Environment.TickCount64 - Interlocked.Read(ref s_LastFrameTicks) > 100;

        // The main thread is the one that runs the frames.
        internal static bool IsMainThread => Environment.CurrentManagedThreadId == s_MainThreadId;

        internal static UniTask WaitFor(Func<bool> isDue, CancellationToken token)
        {
            var promise = new Promise();
            if (token.IsCancellationRequested) promise.TrySetCanceled(token);
            else lock (s_Waits) s_Waits.Add(new Wait { Promise = promise, IsDue = isDue, Token = token });
            return new UniTask(promise);
        }

        internal static void Post(Action continuation)
        {
            var posted = new Posted { Action = continuation };
            posted.Fallback = new Timer(_ =>
            {
                if (Volatile.Read(ref posted.Taken) == 1) posted.Fallback?.Dispose();
                else if (FrameLoopIdle) posted.Run();
            }, null, 100, 100);
            s_Posts.Enqueue(posted);
        }

        internal static bool RunPosts()
        {
            bool any = false;
            while (s_Posts.TryDequeue(out Posted p)) { any = true; p.Run(); }
            return any;
        }

        // Resumes main-thread posts, then every wait that is cancelled or due (checked once per frame).
        public static void RunPending()
        {
            s_MainThreadId = Environment.CurrentManagedThreadId;
            Interlocked.Exchange(ref s_LastFrameTicks, Environment.TickCount64);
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
            while (s_Posts.TryDequeue(out Posted p)) { p.Taken = 1; p.Fallback?.Dispose(); }
            s_MainThreadId = Environment.CurrentManagedThreadId;
        }
    }
}
