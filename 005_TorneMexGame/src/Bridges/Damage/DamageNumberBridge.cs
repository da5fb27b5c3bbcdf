/*
 * Turns queued damage events into floating damage numbers. VContainer injects the pool and config.
 * Start checks the prefab and main camera and caches them. Each frame, Update drains
 * DamageNumberStream and spawns a pooled number near each hit, passing it the amount, config,
 * pool, prefab key and camera.
 */
using System;
using TorneMex.Core.Pooling;
using TorneMex.Game.Damage;
using TorneMex.ECS.Systems.Health;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.Bridges.Damage
{
	public sealed class DamageNumberBridge : MonoBehaviour, IStartable
	{
		private DamageNumberConfigSO _config;
		private IPrefabPool _pool;
		private Camera _camera;
		private GameObject _prefabKey;

		[Inject]
		public void Construct(IPrefabPool pool, DamageNumberConfigSO config)
		{
			_pool = pool;
			_config = config;
		}

		/// <summary>
		/// Each check throws, so a bad config or a missing camera stops the game at startup rather
		/// than at the first damage event.
		/// </summary>
		void IStartable.Start()
		{
			if (_config.NumberPrefab == null)
			{
				throw new InvalidOperationException(
					$"{nameof(DamageNumberBridge)}: {nameof(DamageNumberConfigSO)} '{_config.name}' is missing {nameof(_config.NumberPrefab)}.");
			}

			if (_config.NumberPrefab.GetComponent<DamageNumber>() == null)
			{
				throw new InvalidOperationException(
					$"{nameof(DamageNumberBridge)}: prefab '{_config.NumberPrefab.name}' is missing {nameof(DamageNumber)} on root.");
			}

			Camera mainCam = Camera.main;
			if (mainCam == null)
			{
				throw new InvalidOperationException(
					$"{nameof(DamageNumberBridge)}: no MainCamera-tagged camera found at start; damage numbers require one.");
			}

			_prefabKey = _config.NumberPrefab;
			_camera = mainCam;
		}

		private void Update()
		{
			// The loop empties the queue every frame, so all events queued since the last frame
			// appear together.
			while (DamageNumberStream.TryDequeue(out DamageNumberEvent ev))
			{
				// Jitter is a random offset in the horizontal x-z plane, and SpawnHeight lifts the
				// number. With a radius of 0.5, a height of 1 and a hit at (2,0,3), the number
				// spawns within 0.5 of (2,1,3) horizontally.
				Vector2 jitter = UnityEngine.Random.insideUnitCircle * _config.JitterRadius;
				Vector3 spawnPos = new Vector3(
					ev.Position.x + jitter.x,
					ev.Position.y + _config.SpawnHeight,
					ev.Position.z + jitter.y);

				// The prefab asset doubles as the pool key, and the same key is passed to Play
				// along with the pool.
				GameObject go = _pool.Acquire(_prefabKey, spawnPos, Quaternion.identity, null);
				DamageNumber number = go.GetComponent<DamageNumber>();
				number.Play(ev.Amount, _config, _pool, _prefabKey, _camera);
			}
		}
	}
}
