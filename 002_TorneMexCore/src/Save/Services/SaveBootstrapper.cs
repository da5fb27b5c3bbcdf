using System;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Core.Save.Services
{
    /// <summary>
    /// Loads save on VContainer Initialize so every scene starts with valid state.
    /// Called synchronously so gameplay subscribers cannot observe a pre-load zero-state frame.
    /// </summary>
    public sealed class SaveBootstrapper : IInitializable
    {
        private readonly ISaveService _saveService;

        [Preserve]
        public SaveBootstrapper(ISaveService saveService)
        {
            // A missing service fails at construction, not at Initialize.
            _saveService = saveService ?? throw new ArgumentNullException(nameof(saveService));
        }

        public void Initialize()
        {
            // Loads whichever slot is active. Because the load blocks, it finishes before
            // Initialize returns.
            _saveService.LoadBlocking(_saveService.ActiveSlot);
        }
    }
}
