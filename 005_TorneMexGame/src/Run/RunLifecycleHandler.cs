namespace TorneMex.Game.Run
{
    public sealed class RunLifecycleHandler
    {
    }
}
