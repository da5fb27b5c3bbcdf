/*
 * Immutable message objects that carry the affected save slot for save, load, delete and
 * active-slot-change outcomes, with an error text on failures and a backup-recovery flag on loads.
 */
using TorneMex.Core.Save.Data;

namespace TorneMex.Core.Save.Events
{
    public sealed class SaveCompletedSignal
    {
        /// <summary>
        /// The slot isn't validated here, so a default SaveSlot with a null Id can be carried.
        /// </summary>
        public SaveCompletedSignal(SaveSlot slot) => Slot = slot;
        public SaveSlot Slot { get; }
    }

    public sealed class SaveFailedSignal
    {
        /// <summary>
        /// The error is stored exactly as passed, including null.
        /// </summary>
        public SaveFailedSignal(SaveSlot slot, string error)
        {
            Slot = slot;
            Error = error;
        }

        public SaveSlot Slot { get; }
        public string Error { get; }
    }

    public sealed class LoadCompletedSignal
    {
        public LoadCompletedSignal(SaveSlot slot, bool recoveredFromBackup)
        {
            Slot = slot;
            RecoveredFromBackup = recoveredFromBackup;
        }

        public SaveSlot Slot { get; }
        public bool RecoveredFromBackup { get; }
    }

    public sealed class LoadFailedSignal
    {
        public LoadFailedSignal(SaveSlot slot, string error)
        {
            Slot = slot;
            Error = error;
        }

        public SaveSlot Slot { get; }
        public string Error { get; }
    }

    public sealed class SaveDeletedSignal
    {
        public SaveDeletedSignal(SaveSlot slot) => Slot = slot;
        public SaveSlot Slot { get; }
    }

    public sealed class ActiveSaveSlotChangedSignal
    {
        public ActiveSaveSlotChangedSignal(SaveSlot slot) => Slot = slot;
        public SaveSlot Slot { get; }
    }
}
