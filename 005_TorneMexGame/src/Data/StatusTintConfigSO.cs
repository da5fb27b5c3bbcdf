/*
 * Editable asset holding HDR color multipliers: a base color for the no-status state and one color
 * each for the slowed, oiled, electrified and burned states.
 */
using UnityEngine;

namespace TorneMex.Game.Data
{
    [CreateAssetMenu(menuName = "Dead Man's Hand/Status/Tint Config", fileName = "StatusTintConfig")]
    public sealed class StatusTintConfigSO : ScriptableObject
    {
        [Header("Idle (no status) — leave white for natural material color")]
        [ColorUsage(showAlpha: false, hdr: true)]
        public Color Base         = Color.white;

        [Header("Status multipliers — priority: Slowed < Oiled < Electrified < Burned")]
        [ColorUsage(showAlpha: false, hdr: true)]
        public Color Slowed       = new Color(0.55f, 0.75f, 1.20f);
        [ColorUsage(showAlpha: false, hdr: true)]
        public Color Oiled        = new Color(0.55f, 0.55f, 0.55f);
        [ColorUsage(showAlpha: false, hdr: true)]
        public Color Electrified  = new Color(1.20f, 1.10f, 0.50f);
        [ColorUsage(showAlpha: false, hdr: true)]
        public Color Burned       = new Color(1.40f, 0.55f, 0.20f);
    }
}
