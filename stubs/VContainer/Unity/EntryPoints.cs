// Small working replacement for VContainer: the entry-point callbacks a scope calls on its singletons.
using System.Threading;
using Cysharp.Threading.Tasks;

namespace VContainer.Unity
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface IStartable
    {
        void Start();
    }

    public interface IAsyncStartable
    {
        UniTask StartAsync(CancellationToken cancellation);
    }
}
