using Newtonsoft.Json.Linq;

namespace TorneMex.Core.Save.Modules
{
    /// <summary>
    /// Base for modules holding a single POCO data blob.
    /// <para/>
    /// Override <see cref="MigrateRaw"/> to upgrade that data blob only;
    /// envelope shape is normalized in <c>SaveMigrator.MigrateEnvelope</c>.
    /// </summary>
    public abstract class SaveModule<TData> : ISaveModule where TData : class, new()
    {
        /// <summary>
        /// This starts as a fresh default instance, so a module that was never loaded still
        /// serializes a valid empty blob.
        /// </summary>
        protected TData Data { get; private set; } = new TData();

        public abstract string ModuleId { get; }
        public virtual int CurrentVersion => 1;

        public JToken Serialize() => JToken.FromObject(Data);

        public void Deserialize(JToken data, int version)
        {
            // A null token is turned into a JSON null before migration, so MigrateRaw overrides
            // never receive a C# null.
            JToken normalized = MigrateRaw(data ?? JValue.CreateNull(), version);
            // A JSON null, or a failed conversion that returns null, becomes defaults instead of a
            // null Data.
            Data = normalized.Type != JTokenType.Null
                ? normalized.ToObject<TData>() ?? new TData()
                : new TData();
            // The hook runs after Data is replaced, so overrides see the loaded instance.
            OnAfterDeserialize(Data);
        }

        public void ResetToDefault()
        {
            Data = new TData();
            OnAfterReset(Data);
        }

        protected virtual JToken MigrateRaw(JToken data, int fromVersion) => data;
        protected virtual void OnAfterDeserialize(TData data) { }
        protected virtual void OnAfterReset(TData data) { }
    }
}
