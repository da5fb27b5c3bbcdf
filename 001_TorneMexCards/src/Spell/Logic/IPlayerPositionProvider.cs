using Unity.Mathematics;

namespace TorneMex.Cards.Spell.Logic
{
    /// <summary>
    /// Resolves the player's world position for Cards / Spell systems without tying
    /// them to a specific <see cref="UnityEngine.Transform"/> implementation.
    /// </summary>
    public interface IPlayerPositionProvider
    {
        /// <summary>
        /// Callers pass the value to use when no player position is available.
        /// </summary>
        float3 GetPosition(float3 fallback);
    }
}
