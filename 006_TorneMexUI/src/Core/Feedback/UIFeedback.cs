/*
 * Stores one UI feedback effect as an asset that UIFeedbackPlayer reads: the USS class to toggle,
 * the element it goes on, and how long a one-shot keeps it. It holds data only and exposes the
 * serialized values through read-only properties.
 */
using UnityEngine;

namespace TorneMex.UI.Core.Feedback
{
    [CreateAssetMenu(
        menuName = "TorneMex/UI/UI Feedback",
        fileName = "UIFeedback")]
    public sealed class UIFeedback : ScriptableObject
    {
        [Tooltip("USS class added/removed on the resolved target.")]
        [SerializeField] private string _ussClass = "is-active";

        [Tooltip("Optional element name within the host. Empty = host root.")]
        [SerializeField] private string _targetElementName = string.Empty;

        /// <summary>
        /// At zero, PlayOneShotAsync adds and removes the class within a single call.
        /// </summary>
        [Tooltip("Auto-revert delay in seconds for one-shot pulses. 0 = manual toggle only.")]
        [SerializeField] private float _autoRevertSeconds = 0.0f;

        [Tooltip("If true, oneshot ignores Time.timeScale (use for pause-time juice).")]
        [SerializeField] private bool _useUnscaledTime = true;

        public string UssClass => _ussClass;
        public string TargetElementName => _targetElementName;
        public float AutoRevertSeconds => _autoRevertSeconds;
        public bool UseUnscaledTime => _useUnscaledTime;
    }
}
