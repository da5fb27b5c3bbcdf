/*
 * Contract for a slot-based save service that tracks an active slot and checks for and lists
 * slots. It saves and loads either asynchronously with cancellation or blocking, and deletes
 * slots.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Save.Data;

namespace TorneMex.Core.Save.Services
{
    public interface ISaveService
    {
        SaveSlot ActiveSlot { get; }
        void SetActiveSlot(SaveSlot slot);

        bool Exists(SaveSlot slot);
        IReadOnlyList<SaveSlot> ListSlots();

        UniTask SaveAsync(SaveSlot slot, CancellationToken ct = default);
        UniTask LoadAsync(SaveSlot slot, CancellationToken ct = default);

        void SaveBlocking(SaveSlot slot);
        void LoadBlocking(SaveSlot slot);

        void Delete(SaveSlot slot);
    }
}
