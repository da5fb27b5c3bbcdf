/*
 * Contracts for object pooling. Pooled objects get acquire and release hooks. A prefab pool hands
 * out and takes back instances keyed by their source prefab, can prewarm a number of instances,
 * and is disposable.
 */
using UnityEngine;

namespace TorneMex.Core.Pooling
{
    public interface IPoolable
    {
        void OnAcquire();
        void OnRelease();
    }

    public interface IPrefabPool : System.IDisposable
    {
        GameObject Acquire(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null);
        T Acquire<T>(T prefabComponent, Vector3 position, Quaternion rotation, Transform parent = null)
            where T : Component;

        void Release(GameObject prefab, GameObject instance);
        void Release<T>(T prefabComponent, T instance) where T : Component;

        void Prewarm(GameObject prefab, int count);
    }
}
