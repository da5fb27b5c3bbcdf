/*
 * An empty MonoBehaviour; GameScene places one on the GameOver object.
 */
using UnityEngine;

namespace TorneMex.Game.UI.GameOver
{
    public sealed class GameOverManager : MonoBehaviour
    {
    }
}
