using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Bridges
{
    /// <summary>
    /// Base for bridges that work on one singleton entity: each frame, once an entity with
    /// SingletonComponent exists, Singleton names it and OnTick runs.
    /// </summary>
    public abstract class SingletonBridge : MonoBehaviour
    {
        private EntityQuery _query;
        private bool _hasQuery;

        protected abstract ComponentType SingletonComponent { get; }
        protected EntityManager EntityManager { get; private set; }
        protected Entity Singleton { get; private set; }

        protected virtual void Start()
        {
            EntityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            _query = EntityManager.CreateEntityQuery(SingletonComponent);
            _hasQuery = true;
        }

        private void Update()
        {
            // Until the singleton is baked (or after it is gone) Singleton is Null and nothing ticks.
            Singleton = _hasQuery && !_query.IsEmpty ? _query.GetSingletonEntity() : Entity.Null;
            if (Singleton == Entity.Null) return;
            OnTick();
        }

        protected abstract void OnTick();
    }
}
