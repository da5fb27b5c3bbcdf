/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.Milestones.Services
{
    public sealed class MilestoneEvaluationService
    {
    }
}
