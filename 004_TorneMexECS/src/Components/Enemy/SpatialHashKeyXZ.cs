/*
 * Maps a position to an integer grid cell on the X and Z axes and hashes that cell into an int
 * key.
 */
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Enemy
{
    /// <summary>
    /// Pure math helpers only.
    /// XZ-only.
    /// </summary>
    public static class SpatialHashKeyXZ
    {
        public static int Key(int2 cell)
        {
            return (int)math.hash(cell);
        }

        public static int2 CellOf(float3 pos, float invCellSize)
        {
            // Uses floor rather than truncation, so x = -0.5 with invCellSize 1 gives cell -1, not
            // 0.
            return new int2(
                (int)math.floor(pos.x * invCellSize),
                (int)math.floor(pos.z * invCellSize)
            );
        }
    }
}
