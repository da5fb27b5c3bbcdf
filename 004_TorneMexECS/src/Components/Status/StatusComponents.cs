/*
 * Effect configuration and status types. EffectBlob defines one effect: its delivery type, its
 * target, the statuses it applies, and the numbers for each delivery and status. StatusFlags are
 * single bits, so one byte holds several statuses; for example, Burn | Slow is 10 and Damage |
 * Heal is 5. SlowState pairs a speed multiplier with the remaining time. StatusTintConfig holds a
 * base float4 and one float4 per status.
 */
using System;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Status
{
    public enum DeliveryType : byte
    {
        Aoe,
        Chain,
        PersistentAoe,
        Projectile,
        Line
    }

    [Serializable]
    public struct EffectBlob
    {
        public DeliveryType Delivery;
        public TargetType Target;
        public StatusFlags Statuses;
        public float Radius;
        public float ChainRange;
        public int MaxChains;
        public float DamageJumpMultiplier;
        public float PersistDuration;
        public float TickInterval;
        public float LineLength;
        public float Damage;
        public float BurnDamagePerTick;
        public float BurnTickInterval;
        public float BurnDuration;
        public float HealAmount;
        public float SlowMultiplier;
        public float SlowDuration;
        public float OiledDuration;
        public float ElectrifiedDuration;
        public float KnockbackForce;
        public float KnockbackDuration;
    }

    /// <summary>
    /// Contract for a status component whose remaining time is read and written through these two
    /// methods.
    /// </summary>
    public interface IStatusState : IComponentData
    {
        float GetRemaining();
        void SetRemaining(float value);
    }

    public struct SlowState :IComponentData
    {
        public float SpeedMultiplier;
        public float RemainingDuration;
    }

    [Flags]
    public enum StatusFlags : byte
    {
        None = 0,
        Damage = 1,
        Burn = 2,
        Heal = 4,
        Slow = 8,
        Oiled = 16,
        Electrified = 32,
        Knockback = 64
    }

    public struct StatusTintConfig :IComponentData
    {
        public float4 Base;
        public float4 Slowed;
        public float4 Oiled;
        public float4 Electrified;
        public float4 Burned;
    }

    public enum TargetType : byte
    {
        Enemy,
        Player,
        All
    }
}
