using UnityEngine;

namespace TorneMex.Cards.Shared
{
    /// <summary>
    /// Shared base SO for both poker cards and spell cards.
    /// </summary>
    public abstract class CardSO : ScriptableObject
    {
    }
}
