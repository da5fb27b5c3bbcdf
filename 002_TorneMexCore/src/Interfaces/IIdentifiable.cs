/*
 * Contracts for an object exposing a string id, and for read-only player health with change and
 * death notifications.
 */
using System;

namespace TorneMex.Core.Interfaces
{
    public interface IIdentifiable
    {
        string Id { get; }
    }

    public interface IPlayerHealth
    {
        float Current { get; }
        float Max { get; }
        bool IsDead { get; }

        event Action<float, float> OnHealthChanged;
        event Action OnDied;
    }
}
