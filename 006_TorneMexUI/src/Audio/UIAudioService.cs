/*
 * Plays UI sounds as 2D one-shots: each method reads one reference from the config asset given to
 * the constructor and passes it to FmodAudio.Play2D with a fixed label.
 */
using TorneMex.Core.Audio;
using UnityEngine.Scripting;

namespace TorneMex.UI.Audio
{
    public sealed class UIAudioService
    {
        private readonly UIAudioConfigSO config;

        /// <summary>
        /// Keeps Unity code stripping from removing this constructor.
        /// </summary>
        [Preserve]
        public UIAudioService(UIAudioConfigSO config) => this.config = config;

        public void PlayClick() => FmodAudio.Play2D(config.Click, "Click");
        public void PlayHover() => FmodAudio.Play2D(config.Hover, "Hover");
        public void PlayAccept() => FmodAudio.Play2D(config.Accept, "Accept");
        public void PlaySelect() => FmodAudio.Play2D(config.Select, "Select");
    }
}
