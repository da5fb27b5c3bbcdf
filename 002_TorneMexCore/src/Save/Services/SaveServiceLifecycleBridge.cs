/*
 * Drives saves from the Unity player loop by saving the active slot asynchronously on a timer, and
 * synchronously when the app is paused or quits. Construct must supply the service and the
 * interval first. The container's call to Start then enables all three triggers.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Core.Save.Services
{
    [UnityEngine.Scripting.Preserve]
    public sealed class SaveServiceLifecycleBridge : MonoBehaviour, IStartable
    {
        private float _autoSaveIntervalSeconds;
        private float _autoSaveTimer;
        private bool _ready;
        private ISaveService _saveService;

        private void Update()
        {
            // An interval of zero or less disables autosave, and nothing runs before Start.
            if (!_ready || _autoSaveIntervalSeconds <= 0f)
            {
                return;
            }

            // Unscaled time keeps autosave counting while Time.timeScale is 0.
            _autoSaveTimer += Time.unscaledDeltaTime;
            if (_autoSaveTimer < _autoSaveIntervalSeconds)
            {
                return;
            }

            // Resetting to zero drops the overshoot. With a 30 s interval and a frame landing at
            // 30.4 s, the next save comes 30 s after that frame.
            _autoSaveTimer = 0f;
            // Fire-and-forget. destroyCancellationToken cancels the save if this object is
            // destroyed.
            _saveService.SaveAsync(_saveService.ActiveSlot, destroyCancellationToken).Forget();
        }

        private void OnApplicationPause(bool paused)
        {
            if (!_ready || !paused)
            {
                return;
            }

            // Only the transition into pause saves, and it blocks so the write finishes before
            // this callback returns.
            _saveService.SaveBlocking(_saveService.ActiveSlot);
        }

        private void OnApplicationQuit()
        {
            if (!_ready)
            {
                return;
            }

            _saveService.SaveBlocking(_saveService.ActiveSlot);
        }

        /// <summary>
        /// Implemented explicitly so Unity does not treat it as its own Start message. The
        /// container invokes it through IStartable.
        /// </summary>
        void IStartable.Start()
        {
            _ready = true;
            _autoSaveTimer = 0f;
        }

        [Inject]
        [UnityEngine.Scripting.Preserve]
        public void Construct(ISaveService saveService, float autoSaveIntervalSeconds)
        {
            _saveService = saveService;
            _autoSaveIntervalSeconds = autoSaveIntervalSeconds;
        }
    }
}
