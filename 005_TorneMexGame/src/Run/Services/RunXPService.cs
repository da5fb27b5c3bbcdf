namespace TorneMex.Game.Run.Services
{
    /// <summary>
    /// The XP collected in the current run.
    /// </summary>
    public sealed class RunXPService
    {
        public int TotalXp { get; private set; }

        public void AddXp(int amount)
        {
            TotalXp += amount;
        }
    }
}
