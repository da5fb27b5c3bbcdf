// Small working replacement for UniTask (Cysharp.Threading.Tasks): frame and time waits (resumed by
// UniTaskLoop.RunPending, once per FrameRunner step) and thread switches.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum DelayType { DeltaTime, UnscaledDeltaTime }

    public readonly partial struct UniTask
    {
        // Resumes on the next frame.
        public static UniTask Yield(CancellationToken cancellationToken)
        {
            int frame = Time.frameCount;
            return UniTaskLoop.WaitFor(() => Time.frameCount > frame, cancellationToken);
        }

        public static UniTask NextFrame(CancellationToken cancellationToken) => Yield(cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default) =>
            UniTaskLoop.WaitFor(predicate, cancellationToken);

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, CancellationToken cancellationToken = default) =>
            Delay(TimeSpan.FromSeconds(duration), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, cancellationToken);

        // Counts game time (scaled by Time.timeScale) or unscaled time, from the frame it was asked in.
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType = DelayType.DeltaTime, CancellationToken cancellationToken = default)
        {
            // A negative span is accepted, and its condition holds at once, whereas UniTask throws
            // ArgumentOutOfRangeException for it.
            float seconds = (float)delayTimeSpan.TotalSeconds;
            Func<float> clock = delayType == DelayType.UnscaledDeltaTime ? () => Time.unscaledTime : () => Time.time;
            float start = clock();
            return UniTaskLoop.WaitFor(() => clock() - start >= seconds - 1e-5f, cancellationToken);
        }

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;
        public static SwitchToMainThreadAwaitable SwitchToMainThread() => default;
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => UniTaskLoop.IsMainThread;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => UniTaskLoop.Post(continuation);
            public void UnsafeOnCompleted(Action continuation) => UniTaskLoop.Post(continuation);
        }
    }
}
