// Stand-in for UnityEngine.Pool: ObjectPool<T> (stack of idle items with create/get/release/destroy hooks), ListPool<T>.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> m_Stack;
        private readonly Func<T> m_Create;
        private readonly Action<T> m_OnGet, m_OnRelease, m_OnDestroy;
        private readonly bool m_CollectionCheck;
        private readonly int m_MaxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            m_Stack = new Stack<T>(defaultCapacity);
            m_Create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            m_OnGet = actionOnGet;
            m_OnRelease = actionOnRelease;
            m_OnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck;
            m_MaxSize = maxSize;
        }

        public int CountInactive => m_Stack.Count;

        public T Get()
        {
            T item = m_Stack.Count == 0 ? m_Create() : m_Stack.Pop();
            m_OnGet?.Invoke(item);
            return item;
        }

        public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);

        public void Release(T element)
        {
            if (m_CollectionCheck && m_Stack.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            m_OnRelease?.Invoke(element);
            if (CountInactive < m_MaxSize) m_Stack.Push(element);
            else m_OnDestroy?.Invoke(element);
        }

        public void Clear()
        {
            if (m_OnDestroy != null)
                foreach (T item in m_Stack) m_OnDestroy(item);
            m_Stack.Clear();
        }

        public void Dispose() => Clear();
    }

    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T m_Value;
        private readonly ObjectPool<T> m_Pool;

        internal PooledObject(T value, ObjectPool<T> pool) { m_Value = value; m_Pool = pool; }

        void IDisposable.Dispose() => m_Pool.Release(m_Value);
    }

    public static class ListPool<T>
    {
        private static readonly ObjectPool<List<T>> s_Pool = new(() => new List<T>(), actionOnRelease: l => l.Clear());

        public static PooledObject<List<T>> Get(out List<T> value) => s_Pool.Get(out value);
    }
}
