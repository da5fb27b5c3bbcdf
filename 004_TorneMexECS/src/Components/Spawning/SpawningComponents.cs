/*
 * Spawner state. SpawnTimerData holds elapsed time, the alive cap, an RNG seed, and bounds for
 * either a ring or a horizontal band. Each SpawnEntryState has a definition index, a start and end
 * time, a rate with its accumulator, and horde fields. PendingSpawn queues a definition index with
 * a position.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Spawning
{
    public struct PendingSpawn : IBufferElementData
    {
        public int DefinitionIndex;
        public float3 Position;
    }

    public struct SpawnEntryState : IBufferElementData
    {
        public int DefinitionIndex;
        public float StartTime;
        public float EndTime;
        public float SpawnRate;
        public float Accumulator;
        public bool IsHorde;
        public int HordeCount;
        public bool HordeFired;
    }

    public enum SpawnShape : byte
    {
        Ring,
        HorizontalBand
    }

    public struct SpawnTimerData :IComponentData
    {
        public float ElapsedTime;
        public int MaxAlive;
        public uint RngSeed;
        public SpawnShape Shape;
        public float RingMinRadius;
        public float RingMaxRadius;
        public float BandMinXOffset;
        public float BandMaxXOffset;
        public float BandMinZ;
        public float BandMaxZ;
    }
}
