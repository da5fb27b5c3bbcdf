/*
 * Each update, this system reads the Move action and writes it into the PlayerInputData singleton.
 * The actions are created and enabled in OnCreate, and disabled and disposed in OnDestroy.
 */
using TorneMex.ECS.Components.Player;
using Unity.Entities;
using UnityEngine;
using UnityEngine.Scripting;

namespace TorneMex.ECS.Systems.Player
{
    [UpdateInGroup(typeof(ECSInputSystemGroup))]
    public partial class PlayerInputSystem : SystemBase
    {
        private InputSystem_Actions _actions;

        [Preserve]
        protected override void OnCreate()
        {
            // Updates are skipped until a PlayerInputData entity exists, so SetSingleton below has
            // a target.
            RequireForUpdate<PlayerInputData>();
            _actions = new InputSystem_Actions();
            _actions.Player.Enable();
        }

        [Preserve]
        protected override void OnDestroy()
        {
            _actions.Player.Disable();
            _actions.Dispose();
        }

        [Preserve]
        protected override void OnUpdate()
        {
            var move = _actions.Player.Move.ReadValue<Vector2>();
            // This overwrites the whole component, so any other PlayerInputData fields go back to
            // their defaults.
            SystemAPI.SetSingleton(new PlayerInputData
            {
                Move = move,
            });
        }
    }
}
