// Small working replacement for UniTask (Cysharp.Threading.Tasks): awaitable UniTask, UniTask<T>, UniTaskVoid.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly Promise m_Promise;

        internal UniTask(Promise promise) { m_Promise = promise; }

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new(m_Promise);

        // Fire-and-forget: a failure is logged, a cancellation is ignored.
        public void Forget()
        {
            Promise promise = m_Promise;
            promise?.OnCompleted(() =>
            {
                try { promise.ThrowIfFailed(); }
                catch (OperationCanceledException) { }
                catch (Exception e) { Debug.LogException(e); }
            });
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Promise m_Promise;
            internal Awaiter(Promise promise) { m_Promise = promise; }

            public bool IsCompleted => m_Promise == null || m_Promise.IsCompleted;
            public void GetResult() => m_Promise?.ThrowIfFailed();
            /// <summary>
            /// With no promise (CompletedTask or a default UniTask) this dereferences null, where
            /// UniTask runs the continuation at once; await never calls it then, because
            /// IsCompleted is true.
            /// </summary>
            public void OnCompleted(Action continuation) => m_Promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => m_Promise.OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Promise<T> m_Promise;
        private readonly T m_Result;

        internal UniTask(Promise<T> promise) { m_Promise = promise; m_Result = default; }
        public UniTask(T result) { m_Promise = null; m_Result = result; }

        public Awaiter GetAwaiter() => new(m_Promise, m_Result);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Promise<T> m_Promise;
            private readonly T m_Result;
            internal Awaiter(Promise<T> promise, T result) { m_Promise = promise; m_Result = result; }

            public bool IsCompleted => m_Promise == null || m_Promise.IsCompleted;

            public T GetResult()
            {
                if (m_Promise == null) return m_Result;
                m_Promise.ThrowIfFailed();
                return m_Promise.Result;
            }

            /// <summary>
            /// A UniTask made from a result has no promise, so this dereferences null, where
            /// UniTask runs the continuation at once.
            /// </summary>
            public void OnCompleted(Action continuation) => m_Promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => m_Promise.OnCompleted(continuation);
        }
    }

    // Returned by fire-and-forget async methods; failures are logged by the builder.
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
