/*
 * Type-keyed publish/subscribe bus: handlers are stored per signal type, and Fire calls each
 * handler registered for exactly that type, in subscription order.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace TorneMex.Core.Events
{
    public sealed class SignalBus
    {
        private readonly Dictionary<Type, List<Delegate>> _subscriptions = new();

        [Preserve]
        public SignalBus() { }

        public void Subscribe<TSignal>(Action<TSignal> handler)
        {
            var type = typeof(TSignal);
            if (!_subscriptions.TryGetValue(type, out var list))
            {
                list = new List<Delegate>();
                _subscriptions[type] = list;
            }
            // Duplicates are not checked, so a handler subscribed twice runs twice per Fire.
            list.Add(handler);
        }

        public void TryUnsubscribe<TSignal>(Action<TSignal> handler)
        {
            // Removes one occurrence; an unknown type or handler is ignored.
            if (_subscriptions.TryGetValue(typeof(TSignal), out var list))
                list.Remove(handler);
        }

        public void Fire<TSignal>(TSignal signal)
        {
            if (!_subscriptions.TryGetValue(typeof(TSignal), out var list))
                return;

            // Iterating a snapshot lets handlers subscribe or unsubscribe during dispatch; such
            // changes take effect on the next Fire.
            foreach (var d in list.ToArray())
                ((Action<TSignal>)d)(signal);
        }
    }
}
