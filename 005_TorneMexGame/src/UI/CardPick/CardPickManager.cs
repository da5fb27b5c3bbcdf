/*
 * An empty MonoBehaviour; GameScene places one on the CardPick object.
 */
using UnityEngine;

namespace TorneMex.Game.UI.CardPick
{
    public sealed class CardPickManager : MonoBehaviour
    {
    }
}
