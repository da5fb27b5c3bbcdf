using Newtonsoft.Json.Linq;

namespace TorneMex.Core.Save.Modules
{
    /// <summary>
    /// Unity-free contract for save modules. JToken lives in Newtonsoft.Json (no UnityEngine dependency).
    /// </summary>
    public interface ISaveModule
    {
        string ModuleId { get; }
        int CurrentVersion { get; }
        JToken Serialize();
        /// <summary>
        /// The version passed is the one the data was written with, which may be older than
        /// CurrentVersion.
        /// </summary>
        void Deserialize(JToken data, int version);
        void ResetToDefault();
    }
}
