/*
 * Bakes an XP orb prefab into an entity with a dynamic transform, an orb tag and a
 * zero-initialized XpOrbValue.
 */
using TorneMex.ECS.Components.Xp;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class XpOrbAuthoring : MonoBehaviour
	{
		private class Baker : Baker<XpOrbAuthoring>
		{
			public override void Bake(XpOrbAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.Dynamic);

				AddComponent(entity, new XpOrbTag());
				AddComponent(entity, new XpOrbValue());
			}
		}
	}
}
