// Small working replacement for UniTask (Cysharp.Threading.Tasks): async method builders for
// `async UniTask`, `async UniTask<T>` and `async UniTaskVoid` methods.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine StateMachine;
        public readonly Action MoveNext;
        public StateMachineBox() { MoveNext = () => StateMachine.MoveNext(); }
    }

    internal static class BuilderHelper
    {
        // The runner is stored in the builder before the state machine is copied into the box, so the boxed
        // copy (which holds the builder) sees it too.
        public static void Await<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine, ref Action runner)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            if (runner == null)
            {
                // A new box is allocated for each async call that suspends, whereas UniTask reuses
                // pooled runner objects.
                var box = new StateMachineBox<TStateMachine>();
                runner = box.MoveNext;
                box.StateMachine = stateMachine;
            }
            awaiter.OnCompleted(runner);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private Promise m_Promise;
        private Action m_Runner;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => m_Promise == null ? default : new UniTask(m_Promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => m_Promise?.TrySetResult();
        public void SetException(Exception exception) => (m_Promise ??= new Promise()).TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            m_Promise ??= new Promise();
            BuilderHelper.Await(ref awaiter, ref stateMachine, ref m_Runner);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private Promise<T> m_Promise;
        private Action m_Runner;
        private T m_Result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => m_Promise == null ? new UniTask<T>(m_Result) : new UniTask<T>(m_Promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result)
        {
            if (m_Promise == null) m_Result = result;
            else m_Promise.TrySetResult(result);
        }

        public void SetException(Exception exception) => (m_Promise ??= new Promise<T>()).TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            m_Promise ??= new Promise<T>();
            BuilderHelper.Await(ref awaiter, ref stateMachine, ref m_Runner);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        private Action m_Runner;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }

        // Nobody awaits a UniTaskVoid: a failure is logged, a cancellation is ignored.
        public void SetException(Exception exception)
        {
            if (exception is not OperationCanceledException) Debug.LogException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => BuilderHelper.Await(ref awaiter, ref stateMachine, ref m_Runner);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => BuilderHelper.Await(ref awaiter, ref stateMachine, ref m_Runner);
    }
}
