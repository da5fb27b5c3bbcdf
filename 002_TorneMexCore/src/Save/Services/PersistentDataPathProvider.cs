using System.IO;
using UnityEngine;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Services
{
    /// <summary>
    /// Default <see cref="ISaveDirectoryProvider"/>. Resolves to Application.persistentDataPath/saves
    /// so every platform writes into its sandboxed user-data directory.
    /// Touches Unity APIs so it must run on the main thread.
    /// </summary>
    public sealed class PersistentDataPathProvider : ISaveDirectoryProvider
    {
        private const string SaveSubdirectory = "saves";

        /// <summary>
        /// Preserve keeps stripping from removing the constructor the container calls.
        /// </summary>
        [Preserve]
        public PersistentDataPathProvider() { }

        /// <summary>
        /// Unity's persistentDataPath with "saves" appended. The directory is not created here.
        /// </summary>
        public string GetDirectory() => Path.Combine(Application.persistentDataPath, SaveSubdirectory);
    }
}
