using Newtonsoft.Json.Linq;

namespace TorneMex.Core.Save.Data
{
    /// <summary>
    /// Central envelope migration. v3 is the canonical shape: modules as an array of
    /// { id, version, data }. Older envelopes are upgraded here so module code only
    /// deals with the current shape.
    /// </summary>
    public static class SaveMigrator
    {
        /// <summary>Current envelope version.</summary>
        public const int CurrentEnvelopeVersion = 3;

        /// <summary>
        /// Migrates a parsed envelope object in place to <see cref="CurrentEnvelopeVersion"/>
        /// and stamps the version.
        /// </summary>
        public static void MigrateEnvelope(JObject root)
        {
            // Both "version" and "Version" are accepted; an envelope with neither is treated as
            // version 0 and migrated.
            int version = ReadVersion(root);
            if (version < 3)
            {
                MigrateLegacyEnvelopeToV3(root);
            }

            // The version is stamped even when no migration ran, so the caller always sees the
            // current version.
            root["version"] = CurrentEnvelopeVersion;
        }

        private static int ReadVersion(JObject root)
        {
            return root.Value<int?>("version") ?? root.Value<int?>("Version") ?? 0;
        }

        /// <summary>
        /// Pre-v3 envelopes used capital-V property names ({ModuleId, Version, Json}) and
        /// stored each module’s data as a JSON string inside <c>Json</c>.
        /// </summary>
        private static void MigrateLegacyEnvelopeToV3(JObject root)
        {
            // If there is no modules array, the migration is skipped but the envelope is still
            // stamped as v3, which yields an envelope with no modules.
            JArray oldModules = root["modules"] as JArray ?? root["Modules"] as JArray;
            if (oldModules == null)
            {
                return;
            }

            JArray newModules = new JArray();
            foreach (JToken entry in oldModules)
            {
                // Entries that are not JSON objects are dropped.
                if (entry is not JObject obj)
                {
                    continue;
                }

                // A missing id becomes an empty string, which will not match any module's
                // ModuleId.
                string id = obj.Value<string>("id") ?? obj.Value<string>("ModuleId") ?? string.Empty;
                // Module version defaults to 1, so the module's MigrateRaw gets the oldest version
                // to upgrade from.
                int moduleVersion = obj.Value<int?>("version") ?? obj.Value<int?>("Version") ?? 1;
                JToken data = ExtractData(obj);

                newModules.Add(new JObject
                {
                    ["id"] = id,
                    ["version"] = moduleVersion,
                    ["data"] = data,
                });
            }

            // The capital-M key is removed, so later reads cannot pick up the old array.
            root.Remove("Modules");
            root["modules"] = newModules;
        }

        private static JToken ExtractData(JObject entry)
        {
            JToken data = entry["data"] ?? entry["Data"];
            // Data that is already structured is kept as it is; only string data is parsed
            // further.
            if (data != null && data.Type != JTokenType.String)
            {
                return data;
            }

            // "Json" is tried before "json", and a string-typed data field is the last fallback.
            JToken jsonToken = entry["Json"] ?? entry["json"] ?? data;
            if (jsonToken is JValue value && value.Type == JTokenType.String)
            {
                string inner = value.Value<string>() ?? string.Empty;
                // An empty string becomes an empty object, while invalid JSON text throws out of
                // the migration.
                return string.IsNullOrEmpty(inner) ? new JObject() : JToken.Parse(inner);
            }

            return JValue.CreateNull();
        }
    }
}
