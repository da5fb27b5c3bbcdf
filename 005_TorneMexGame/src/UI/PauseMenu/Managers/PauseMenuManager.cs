/*
 * An empty MonoBehaviour; GameScene places one on the PauseMenu object.
 */
using UnityEngine;

namespace TorneMex.Game.UI.PauseMenu.Managers
{
    public sealed class PauseMenuManager : MonoBehaviour
    {
    }
}
