// Small working replacement for VContainer: a scope that builds its container in Awake and disposes it on destroy.
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VContainer.Unity
{
    public class LifetimeScope : MonoBehaviour, IDisposable
    {
        private CancellationTokenSource _cancellation;

        public IObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            Build();
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        protected virtual void Configure(IContainerBuilder builder)
        {
        }

        // Every singleton registered as an entry-point interface gets Initialize, then Start, then StartAsync;
        // one that throws is logged and the others still run.
        public void Build()
        {
            var builder = new ContainerBuilder();
            Configure(builder);
            var container = (Container)builder.Build();
            Container = container;
            _cancellation = new CancellationTokenSource();

            foreach (IInitializable initializable in container.ResolveAll(typeof(IInitializable)))
                Call(initializable.Initialize);
            foreach (IStartable startable in container.ResolveAll(typeof(IStartable)))
                Call(startable.Start);
            foreach (IAsyncStartable startable in container.ResolveAll(typeof(IAsyncStartable)))
                Call(() => startable.StartAsync(_cancellation.Token).Forget());
        }

        private static void Call(Action entryPoint)
        {
            try
            {
                entryPoint();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void Dispose()
        {
            _cancellation?.Cancel();
            _cancellation?.Dispose();
            _cancellation = null;
            Container?.Dispose();
            Container = null;
        }
    }
}
