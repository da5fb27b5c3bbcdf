/*
 * JSON shape of a save file: a version number plus a list of module entries, each with an id, its
 * own version and a raw JSON payload.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorneMex.Core.Save.Data
{
    public sealed class SaveFileEnvelope
    {
        [JsonProperty("version")]
        public int Version { get; set; } = SaveMigrator.CurrentEnvelopeVersion;
        [JsonProperty("modules")]
        public List<SaveModuleEntry> Modules { get; set; } = new List<SaveModuleEntry>();
    }

    public sealed class SaveModuleEntry
    {
        [JsonProperty("id")]
        public string ModuleId { get; set; } = string.Empty;
        [JsonProperty("version")]
        public int Version { get; set; }
        /// <summary>
        /// Defaults to a JSON null token rather than a C# null.
        /// </summary>
        [JsonProperty("data")]
        public JToken Data { get; set; } = JValue.CreateNull();
    }
}
