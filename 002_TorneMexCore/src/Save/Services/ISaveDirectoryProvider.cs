/*
 * Contract for supplying, as a string, the directory where saves are kept.
 */
namespace TorneMex.Core.Save.Services
{
    public interface ISaveDirectoryProvider
    {
        string GetDirectory();
    }
}
