/*
 * Empty signals that SlowMoService fires when slow motion starts and ends.
 */
namespace TorneMex.Game.SlowMo.Events
{
    public sealed class SlowMoActivatedSignal
    {
    }

    public sealed class SlowMoDeactivatedSignal
    {
    }
}
