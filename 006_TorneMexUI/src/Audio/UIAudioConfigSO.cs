/*
 * Holds four FMOD event references for 2D UI one-shots, set in the Inspector on an asset made from
 * the DMH/UI menu, and exposes them read-only to callers such as UIAudioService.
 */
using FMODUnity;
using UnityEngine;

namespace TorneMex.UI.Audio
{
    [CreateAssetMenu(menuName = "DMH/UI/UI Sound Config", fileName = "UISoundConfig")]
    public sealed class UIAudioConfigSO : ScriptableObject
    {
        [Header("UI — 2D one-shots")]
        [SerializeField] private EventReference _click;
        [SerializeField] private EventReference _hover;
        [SerializeField] private EventReference _accept;
        [SerializeField] private EventReference _select;

        public EventReference Click => _click;
        public EventReference Hover => _hover;
        public EventReference Accept => _accept;
        public EventReference Select => _select;
    }
}
