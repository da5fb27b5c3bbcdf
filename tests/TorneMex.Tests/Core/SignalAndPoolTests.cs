/*
 * Tests the SignalBus and the prefab pool. The bus tests check that handlers are matched to the
 * fired object's exact type, that a duplicate subscription runs once per copy, and that handlers
 * may change subscriptions while a signal is firing. The pool tests build a PrefabPool from a
 * PoolConfigSO and use the Bolt component to count acquire and release hooks. They count every
 * Bolt in the scene, inactive ones included, to see which instances the pool creates, reuses, caps
 * and destroys.
 */
using System;
using System.Collections.Generic;
using TorneMex.Core.Events;
using TorneMex.Core.Pooling;
using UnityEngine;
using VContainer;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class SignalAndPoolTests : CoreTest
    {
        private sealed class Hit { public int Damage; }
        private sealed class CritHit { }

        /// <summary>
        /// Records hook calls, and whether its GameObject was still active when OnRelease ran.
        /// </summary>
        public sealed class Bolt : MonoBehaviour, IPoolable
        {
            public int Acquired, Released;
            public bool ActiveOnRelease;
            public void OnAcquire() => Acquired++;
            public void OnRelease() { Released++; ActiveOnRelease = gameObject.activeSelf; }
        }

        [Fact]
        public void SignalBusDeliversByExactTypeToEachHandler()
        {
            var bus = new SignalBus();
            var seen = new List<int>();
            Action<Hit> handler = h => seen.Add(h.Damage);
            bus.Subscribe(handler);
            bus.Subscribe(handler);
            bus.Subscribe<object>(_ => seen.Add(-1));

            bus.Fire(new Hit { Damage = 3 });
            bus.Fire(new CritHit());
            // One of the two copies is removed, so the Hit with 5 damage reaches the handler only
            // once.
            bus.TryUnsubscribe(handler);
            bus.Fire(new Hit { Damage = 5 });

            // Duplicates run twice, a base-type handler hears nothing, unsubscribing drops one copy.
            Assert.Equal(new[] { 3, 3, 5 }, seen);
        }

        [Fact]
        public void SignalBusToleratesHandlersChangingSubscriptionsDuringFire()
        {
            var bus = new SignalBus();
            int late = 0, once = 0;
            Action<Hit> onceHandler = null;
            // The handler removes itself and adds a new handler while Fire is running. The new
            // handler must not hear the Hit being delivered at that moment.
            onceHandler = _ => { once++; bus.TryUnsubscribe(onceHandler); bus.Subscribe<Hit>(_ => late++); };
            bus.Subscribe(onceHandler);
            // Unsubscribing from a type that has no handlers does not throw.
            bus.TryUnsubscribe<CritHit>(_ => { });

            bus.Fire(new Hit());
            bus.Fire(new Hit());

            // The first Fire runs only the original handler, and the second runs only the handler
            // it added.
            Assert.Equal(1, once);
            Assert.Equal(1, late);
        }

        private static (IPrefabPool pool, GameObject prefab) PoolWithConfig(int prewarm, int max)
        {
            GameObject prefab = GameObject.CreatePrefab("Bolt");
            prefab.AddComponent<Bolt>();
            // The first entry has no prefab and must be skipped without error, while the second
            // entry is prewarmed.
            var config = ScriptableObject.CreateInstance<PoolConfigSO>().Set("_entries", new[]
            {
                new PoolConfigSO.Entry { Prefab = null, PrewarmCount = 4 },
                new PoolConfigSO.Entry { Prefab = prefab, PrewarmCount = prewarm, MaxSize = max },
            });
            // As GameLifetimeScope.RegisterPooling registers them.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(config);
            builder.Register<PrefabPool>(Lifetime.Singleton).As<IPrefabPool>().AsSelf();
            IObjectResolver container = builder.Build();
            return (container.Resolve<IPrefabPool>(), prefab);
        }

        /// <summary>
        /// Inactive Bolts are included, so idle pooled instances are counted. The counts below show
        /// that the prefab itself is not among them.
        /// </summary>
        private static List<Bolt> Live() => new(UnityEngine.Object.FindObjectsByType<Bolt>(FindObjectsInactive.Include, FindObjectsSortMode.None));

        [Fact]
        public void PoolPrewarmsFromConfigAcquiresAndReleasesWithHooks()
        {
            var (pool, prefab) = PoolWithConfig(prewarm: 2, max: 4);
            var parent = new GameObject("parent").transform;

            GameObject a = pool.Acquire(prefab, new Vector3(1, 2, 3), Quaternion.identity, parent);

            // Acquire reuses a prewarmed copy, so there are still only two Bolts.
            Assert.Equal(2, Live().Count);
            Assert.True(a.activeSelf);
            Assert.Same(parent, a.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
            Assert.Equal(1, a.GetComponent<Bolt>().Acquired);

            // Release runs OnRelease while the object is still active, then moves it under the
            // pool's "[PrefabPool]" root. Acquiring through the Bolt component returns that same
            // instance.
            pool.Release(prefab, a);
            Bolt b = pool.Acquire(prefab.GetComponent<Bolt>(), Vector3.zero, Quaternion.identity);

            Assert.Equal(1, a.GetComponent<Bolt>().Released);
            Assert.True(a.GetComponent<Bolt>().ActiveOnRelease);
            Assert.Same(a, b.gameObject);
            Assert.Equal("[PrefabPool]", b.transform.parent.name);
            Assert.Equal(2, Live().Count);
        }

        [Fact]
        public void PoolCapsIdleInstancesAndDisposeDestroysOnlyIdleOnes()
        {
            var (pool, prefab) = PoolWithConfig(prewarm: 3, max: 2);
            var parent = new GameObject("parent").transform;
            GameObject kept = pool.Acquire(prefab, Vector3.zero, Quaternion.identity, parent);
            // Stepping a frame lets any destroy that waits for the end of the frame take effect
            // before counting.
            FrameRunner.Step();
            // Prewarm of 3 under a cap of 2 keeps two idle copies.
            Assert.Equal(2, Live().Count);

            var extra = new List<GameObject>();
            // Only one idle copy is left, so two of these three acquires create new instances.
            for (int i = 0; i < 3; i++) extra.Add(pool.Acquire(prefab, Vector3.zero, Quaternion.identity));
            // Releasing three instances when there is room for only two idle copies destroys one
            // of them.
            foreach (GameObject go in extra) pool.Release(prefab, go);
            FrameRunner.Step();
            Assert.Equal(3, Live().Count); // two idle + the one still held

            Transform root = extra[0].transform.parent;
            pool.Dispose();
            // The second Dispose does not throw. The idle copies and the pool root are destroyed,
            // while the held instance, which sits under another parent, is left alone.
            pool.Dispose();
            FrameRunner.Step();
            Assert.Equal(new[] { kept.GetComponent<Bolt>() }, Live());
            Assert.False(root);
            // After Dispose, Acquire and Prewarm throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => pool.Acquire(prefab, Vector3.zero, Quaternion.identity));
            Assert.Throws<ObjectDisposedException>(() => pool.Prewarm(prefab, 1));
        }
    }
}
