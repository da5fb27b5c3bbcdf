/*
 * Checks SaveMigrator.MigrateEnvelope, which rewrites a parsed save JObject in place. A legacy
 * envelope becomes the version 3 shape, and a current one is left unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorneMex.Core.Save.Data;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class SaveMigratorTests
    {
        [Fact]
        public void LegacyEnvelopeIsUpgradedToV3Modules()
        {
            // The legacy shape has PascalCase keys and module payloads stored as JSON strings. It
            // also includes one module with no version and empty content, and a stray number in
            // the list.
            var root = JObject.Parse(@"{ ""Version"": 2, ""Modules"": [
                { ""ModuleId"": ""gold"", ""Version"": 2, ""Json"": ""{\""gold\"":5}"" },
                { ""ModuleId"": ""unlocks"", ""Json"": """" },
                42 ] }");

            SaveMigrator.MigrateEnvelope(root);

            // The root version becomes 3 and Modules becomes modules. The stray 42 is dropped,
            // leaving two entries.
            Assert.Equal(3, (int)root["version"]);
            Assert.Null(root["Modules"]);
            var modules = (JArray)root["modules"];
            Assert.Equal(2, modules.Count);
            Assert.Equal("gold", (string)modules[0]["id"]);
            Assert.Equal(2, (int)modules[0]["version"]);
            Assert.Equal(5, (int)modules[0]["data"]["gold"]);
            // A missing module version becomes 1, and an empty Json string becomes an empty data
            // object.
            Assert.Equal(1, (int)modules[1]["version"]);
            Assert.Empty((JObject)modules[1]["data"]);
            var envelope = root.ToObject<SaveFileEnvelope>();
            // The migrated id key maps back to ModuleId when the envelope is deserialized.
            Assert.Equal("unlocks", envelope.Modules[1].ModuleId);
        }

        [Fact]
        public void CurrentEnvelopeIsKeptAndInvalidLegacyJsonThrows()
        {
            var current = JObject.Parse(@"{ ""version"": 3, ""modules"": [ { ""id"": ""gold"", ""version"": 1, ""data"": ""raw"" } ] }");
            SaveMigrator.MigrateEnvelope(current);
            // A version 3 envelope is left alone, so a string data value stays a string.
            Assert.Equal("raw", (string)current["modules"][0]["data"]);

            // This entry has no version key and still uses the legacy ModuleId and Json names, so
            // it is migrated, and its unparsable Json throws a JsonException subtype.
            var broken = JObject.Parse(@"{ ""modules"": [ { ""ModuleId"": ""gold"", ""Json"": ""{not json"" } ] }");
            Assert.ThrowsAny<JsonException>(() => SaveMigrator.MigrateEnvelope(broken));
        }
    }
}
