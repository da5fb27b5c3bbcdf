/*
 * Persists an ordered set of modules to one JSON file per slot. On save, each module's data and
 * version are packed into an envelope and written atomically. On load, the file is parsed and the
 * envelope migrated, each entry is routed by module id to its module, and modules without an entry
 * are reset. A missing file resets every module, and a corrupt primary file falls back to its
 * backup copy. A single-permit semaphore serializes saves, loads and deletes, while the active
 * slot is remembered in PlayerPrefs and announced on the signal bus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TorneMex.Core.Save.Modules;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using TorneMex.Core.Events;
using TorneMex.Core.Save.Data;
using TorneMex.Core.Save.Events;

namespace TorneMex.Core.Save.Services
{
    /// <summary>
    /// <para>
    /// Default <see cref="ISaveService"/> implementation. Owns an ordered list of
    /// <see cref="ISaveModule"/> instances, composes them into a single versioned
    /// envelope on save, and fans the envelope back out to each module on load.
    /// </para>
    /// <para>
    /// <b>Disk-I/O safety:</b> async save/load takes a SemaphoreSlim so overlapping
    /// callers do not interleave reads and writes on the same file. Blocking
    /// save/load variants exist for pause/quit paths.
    /// </para>
    /// </summary>
    public sealed class SaveService : ISaveService, IDisposable
    {
        /// <summary>
        /// Slot ids map directly to file names with this extension, and ListSlots uses the same
        /// extension to discover slots.
        /// </summary>
        private const string SaveExtension = ".json";
        /// <summary>
        /// PlayerPrefs key under which the active slot id survives restarts.
        /// </summary>
        private const string ActiveSlotPrefsKey = "save.active_slot";

        /// <summary>
        /// Indented output with null properties omitted, used for every envelope write.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
        };

        private readonly string _baseDirectory;
        /// <summary>
        /// Ordinal id-to-module map built once in the constructor and used to route loaded entries.
        /// _modules keeps the given order for writing and resetting.
        /// </summary>
        private readonly Dictionary<string, ISaveModule> _moduleLookup;
        private readonly IReadOnlyList<ISaveModule> _modules;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// One permit, so only one save, load or delete touches the files at a time, across both
        /// the async and the blocking paths.
        /// </summary>
        private readonly SemaphoreSlim _ioLock = new SemaphoreSlim(1, 1);

        [UnityEngine.Scripting.Preserve]
        public SaveService(
            IReadOnlyList<ISaveModule> modules,
            SignalBus signalBus,
            ISaveDirectoryProvider directoryProvider)
        {
            _modules = modules ?? throw new ArgumentNullException(nameof(modules));
            _signalBus = signalBus ?? throw new ArgumentNullException(nameof(signalBus));
            // A null provider and a provider that returns a null directory are both reported as a
            // null directoryProvider argument.
            string baseDir = directoryProvider?.GetDirectory();
            if (baseDir == null)
            {
                throw new ArgumentNullException(nameof(directoryProvider));
            }
            _baseDirectory = baseDir;

            _moduleLookup = new Dictionary<string, ISaveModule>(modules.Count, StringComparer.Ordinal);
            foreach (ISaveModule module in modules)
            {
                // Ids must be non-empty and unique under ordinal comparison because they tie a
                // file entry back to its module. A clash fails construction instead of letting one
                // module's data load into another.
                if (string.IsNullOrEmpty(module.ModuleId))
                {
                    throw new InvalidOperationException(
                        $"{module.GetType().Name} returned an empty ModuleId.");
                }
                if (!_moduleLookup.TryAdd(module.ModuleId, module))
                {
                    throw new InvalidOperationException(
                        $"Duplicate save module id '{module.ModuleId}'.");
                }
            }

            // Read once at construction. A stored id that SaveSlot rejects falls back to the
            // default slot.
            ActiveSlot = LoadActiveSlotFromPrefs();
        }

        public void Dispose()
        {
            _ioLock.Dispose();
        }

        public SaveSlot ActiveSlot { get; private set; }

        public void SetActiveSlot(SaveSlot slot)
        {
            // Selecting the slot that is already active writes nothing to prefs and fires no
            // signal.
            if (slot == ActiveSlot)
            {
                return;
            }
            ActiveSlot = slot;
            PlayerPrefs.SetString(ActiveSlotPrefsKey, slot.Id);
            // Flushes prefs at once so the new choice persists even if the process ends before
            // Unity next writes its prefs.
            PlayerPrefs.Save();
            _signalBus.Fire(new ActiveSaveSlotChangedSignal(slot));
        }

        public bool Exists(SaveSlot slot)
        {
            return SaveFileIO.Exists(GetPath(slot));
        }

        public IReadOnlyList<SaveSlot> ListSlots()
        {
            // Runs without the I/O lock. A missing directory just means no slots exist yet.
            if (!Directory.Exists(_baseDirectory))
            {
                return Array.Empty<SaveSlot>();
            }

            string[] files = Directory.GetFiles(_baseDirectory, "*" + SaveExtension);
            var slots = new List<SaveSlot>(files.Length);
            foreach (string path in files)
            {
                // Example: "slot2.json" yields the id "slot2". Names the SaveSlot constructor
                // rejects are dropped rather than failing the whole listing.
                string name = Path.GetFileNameWithoutExtension(path);
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                try
                {
                    slots.Add(new SaveSlot(name));
                }
                catch (ArgumentException)
                {
                    // Skip file names that are not valid slot ids.
                }
            }
            return slots;
        }

        public async UniTask SaveAsync(SaveSlot slot, CancellationToken ct = default)
        {
            // Module state is captured before waiting for the lock, so the written file reflects
            // the modules at call time even while another operation holds the lock.
            string json = SerializeEnvelope();
            // Placed before the try, so a cancelled wait never took the permit and skips the
            // release in finally.
            await _ioLock.WaitAsync(ct);
            try
            {
                await SaveFileIO.WriteAtomicAsync(GetPath(slot), json, ct);
                // Fired only after the write returns, while the lock is still held.
                _signalBus.Fire(new SaveCompletedSignal(slot));
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unwrapped so callers can tell it apart from a failed
                // write.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped with the slot and operation name, and the original
                // is kept as the inner exception.
                throw new SaveServiceException(slot, nameof(SaveAsync), ex.Message, ex);
            }
            finally
            {
                _ioLock.Release();
            }
        }

        /// <summary>
        /// Same sequence as SaveAsync, but it waits synchronously for callers that cannot await. It
        /// blocks the calling thread while another operation holds the lock.
        /// </summary>
        public void SaveBlocking(SaveSlot slot)
        {
            string json = SerializeEnvelope();
            _ioLock.Wait();
            try
            {
                SaveFileIO.WriteAtomicSync(GetPath(slot), json);
                _signalBus.Fire(new SaveCompletedSignal(slot));
            }
            catch (Exception ex)
            {
                throw new SaveServiceException(slot, nameof(SaveBlocking), ex.Message, ex);
            }
            finally
            {
                _ioLock.Release();
            }
        }

        public async UniTask LoadAsync(SaveSlot slot, CancellationToken ct = default)
        {
            string path = GetPath(slot);
            // As in SaveAsync, a cancelled wait throws before the try and so never reaches the
            // release.
            await _ioLock.WaitAsync(ct);
            try
            {
                string primary = await SaveFileIO.TryReadAsync(path, ct);
                // A missing file is treated as a fresh slot: every module resets to defaults and
                // the load counts as successful.
                if (primary == null)
                {
                    ResetAllToDefault();
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: false));
                    return;
                }

                // A parse, migration or module error in the primary file moves on to the backup
                // instead of failing.
                if (TryApply(primary, out string primaryError))
                {
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: false));
                    return;
                }

                string backupPath = SaveFileIO.BackupPath(path);
                string backup = await SaveFileIO.TryReadAsync(backupPath, ct);
                // Recovery counts only if the backup exists and applies cleanly. The signal then
                // reports the recovery.
                if (backup != null && TryApply(backup, out string backupError))
                {
                    Debug.LogWarning(
                        $"[SaveService] Primary save corrupt for '{slot}'; recovered from backup.");
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: true));
                    return;
                }

                // Both copies failed. It is thrown as SaveServiceException so the catch below
                // rethrows it as is instead of wrapping it a second time.
                throw new SaveServiceException(
                    slot,
                    nameof(LoadAsync),
                    "Save and backup unreadable.",
                    null);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SaveServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SaveServiceException(slot, nameof(LoadAsync), ex.Message, ex);
            }
            finally
            {
                _ioLock.Release();
            }
        }

        /// <summary>
        /// Blocking twin of LoadAsync with the same order of primary file, backup and reset, and no
        /// cancellation path.
        /// </summary>
        public void LoadBlocking(SaveSlot slot)
        {
            string path = GetPath(slot);
            _ioLock.Wait();
            try
            {
                string primary = SaveFileIO.TryReadSync(path);
                if (primary == null)
                {
                    ResetAllToDefault();
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: false));
                    return;
                }

                if (TryApply(primary, out string _))
                {
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: false));
                    return;
                }

                string backup = SaveFileIO.TryReadSync(SaveFileIO.BackupPath(path));
                if (backup != null && TryApply(backup, out string _))
                {
                    Debug.LogWarning(
                        $"[SaveService] Primary save corrupt for '{slot}'; recovered from backup.");
                    _signalBus.Fire(new LoadCompletedSignal(slot, recoveredFromBackup: true));
                    return;
                }

                throw new SaveServiceException(
                    slot, nameof(LoadBlocking), "Save and backup unreadable.", null);
            }
            catch (SaveServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SaveServiceException(slot, nameof(LoadBlocking), ex.Message, ex);
            }
            finally
            {
                _ioLock.Release();
            }
        }

        /// <summary>
        /// Takes the lock so a delete cannot interleave with a write. Exceptions from the deletion
        /// propagate unwrapped.
        /// </summary>
        public void Delete(SaveSlot slot)
        {
            _ioLock.Wait();
            try
            {
                SaveFileIO.Delete(GetPath(slot));
                _signalBus.Fire(new SaveDeletedSignal(slot));
            }
            finally
            {
                _ioLock.Release();
            }
        }

        // ── Envelope compose / apply ────────────────────────────────

        private string SerializeEnvelope()
        {
            // The envelope version describes the file format. Each entry also records its module's
            // CurrentVersion, which is handed back to Deserialize on load.
            var envelope = new SaveFileEnvelope { Version = SaveMigrator.CurrentEnvelopeVersion };
            // Entries are written in the order of _modules.
            foreach (ISaveModule module in _modules)
            {
                envelope.Modules.Add(new SaveModuleEntry
                {
                    ModuleId = module.ModuleId,
                    Version = module.CurrentVersion,
                    Data = module.Serialize(),
                });
            }
            return JsonConvert.SerializeObject(envelope, SerializerSettings);
        }

        /// <summary>
        /// Parse → migrate envelope → fan out. Returns false on exceptions so
        /// LoadAsync can try the backup slot.
        ///
        /// Envelope migration runs <i>before</i> deserializing the typed envelope
        /// so newly-renamed top-level fields keep loading.
        /// </summary>
        private bool TryApply(string content, out string error)
        {
            try
            {
                JObject raw = JObject.Parse(content);
                SaveMigrator.MigrateEnvelope(raw);
                // A null mapping result is replaced by an empty envelope, which makes
                // ApplyEnvelope reset every module.
                SaveFileEnvelope envelope = raw.ToObject<SaveFileEnvelope>() ?? new SaveFileEnvelope();
                ApplyEnvelope(envelope);
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private void ApplyEnvelope(SaveFileEnvelope envelope)
        {
            // Records which modules received data so that the rest can be reset afterwards.
            var seen = new HashSet<string>(envelope.Modules.Count, StringComparer.Ordinal);
            foreach (SaveModuleEntry entry in envelope.Modules)
            {
                // Entries without an id are ignored, and their modules are reset below.
                if (string.IsNullOrEmpty(entry.ModuleId))
                {
                    continue;
                }
                // Entries for modules absent from this build are logged and skipped instead of
                // failing the load.
                if (!_moduleLookup.TryGetValue(entry.ModuleId, out ISaveModule module))
                {
                    Debug.LogWarning(
                        $"[SaveService] Unknown module '{entry.ModuleId}' in save file — skipping.");
                    continue;
                }
                // Versions of zero or less count as 1. For example, an entry with Version 0 or -3
                // deserializes as version 1, while Version 4 stays 4.
                int version = entry.Version <= 0 ? 1 : entry.Version;
                // A missing Data field is passed as a JSON null token rather than a null
                // reference.
                module.Deserialize(entry.Data ?? JValue.CreateNull(), version);
                // If the file lists the same id twice, both entries are deserialized in file
                // order.
                seen.Add(entry.ModuleId);
            }

            // Modules present in the current build but absent from the file
            // (new module, or freshly-created file) reset to defaults.
            foreach (ISaveModule module in _modules)
            {
                if (!seen.Contains(module.ModuleId))
                {
                    module.ResetToDefault();
                }
            }
        }

        private void ResetAllToDefault()
        {
            foreach (ISaveModule module in _modules)
            {
                module.ResetToDefault();
            }
        }

        // ── Paths / lifecycle ───────────────────────────────────────

        private string GetPath(SaveSlot slot)
        {
            // SaveSlot already validates ids on construction; defensive guard for default(SaveSlot).
            string id = string.IsNullOrEmpty(slot.Id) ? SaveSlot.Default.Id : slot.Id;
            // Example: slot id "slot1" becomes slot1.json inside the base directory.
            return Path.Combine(_baseDirectory, id + SaveExtension);
        }

        private static SaveSlot LoadActiveSlotFromPrefs()
        {
            // Uses the default slot's id when nothing is stored.
            string id = PlayerPrefs.GetString(ActiveSlotPrefsKey, SaveSlot.Default.Id);
            try
            {
                return new SaveSlot(id);
            }
            catch (ArgumentException)
            {
                return SaveSlot.Default;
            }
        }
    }

    public sealed class SaveServiceException : Exception
    {
        /// <summary>
        /// The message reads "&lt;operation&gt; failed for slot '&lt;slot&gt;': &lt;message&gt;",
        /// with the slot's string form inside the quotes.
        /// </summary>
        public SaveServiceException(
            SaveSlot slot, string operation, string message, Exception inner = null)
            : base($"{operation} failed for slot '{slot}': {message}", inner)
        {
            Slot = slot;
            Operation = operation;
        }

        public SaveSlot Slot { get; }
        public string Operation { get; }
    }
}
