/*
 * Holds the player's persisted gold balance under the module id "meta_currency". Callers add
 * non-negative amounts and spend only when the balance covers the cost, so a spend never takes the
 * balance below what it can pay.
 */
using System;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Modules
{
    public sealed class MetaCurrencyModule : SaveModule<MetaCurrencyModule.MetaCurrencyData>
    {
        [Preserve]
        public MetaCurrencyModule()
        {
        }

        public override string ModuleId => "meta_currency";

        public int Gold => Data.Gold;

        /// <summary>Grants gold earned by the player.</summary>
        public void AddGold(int amount)
        {
            // Negative grants are refused so that every deduction goes through the balance check
            // in TrySpendGold.
            if (amount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(amount),
                    "Use TrySpendGold to deduct gold.");
            }
            Data.Gold += amount;
        }

        /// <summary>Atomic check + deduct. Returns false if the balance is too low.</summary>
        public bool TrySpendGold(int amount)
        {
            if (amount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(amount));
            }
            // Example: with 30 gold, spending 50 returns false and leaves 30, while spending 30
            // returns true and leaves 0.
            if (Data.Gold < amount)
            {
                return false;
            }
            Data.Gold -= amount;
            return true;
        }

        public sealed class MetaCurrencyData
        {
            public int Gold { get; set; }
        }
    }
}
