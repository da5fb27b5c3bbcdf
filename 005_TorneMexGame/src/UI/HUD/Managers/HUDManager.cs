/*
 * An empty MonoBehaviour; GameScene places one on the HUD object.
 */
using UnityEngine;

namespace TorneMex.Game.UI.HUD.Managers
{
    public sealed class HUDManager : MonoBehaviour
    {
    }
}
