/*
 * Contract for an object that exposes a string id for saving.
 */
namespace TorneMex.Core.Save
{
    public interface ISaveIdentifiable
    {
        string SaveId { get; }
    }
}
