/*
 * Asset that owns the generated Input System actions and turns Player callbacks into C# events for
 * move, look, jump, sprint and slow motion. Enabling the asset creates the actions if needed,
 * registers the asset as the callback target and enables the Player map. Disabling removes the
 * callbacks and disables the map. SetPlayerEnabled switches the map on or off without touching
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TorneMex.Core.Input
{
    [CreateAssetMenu(menuName = "TorneMex/Input/InputReader")]
    public sealed class InputReader : ScriptableObject
        , InputSystem_Actions.IPlayerActions
    {
        /// <summary>
        /// Each event starts with an empty handler, so Invoke never hits null even with no
        /// subscribers.
        /// </summary>
        public event Action<Vector2> MoveInput = _ => { };
        public event Action<Vector2> LookInput = _ => { };
        public event Action JumpInput = () => { };
        public event Action<bool> SprintInput = _ => { };
        public event Action<bool> SlowMoInput = _ => { };

        private InputSystem_Actions _actions;

        private void OnEnable()
        {
            if (_actions == null)
                _actions = new InputSystem_Actions();

            _actions.Player.SetCallbacks(this);
            _actions.Player.Enable();
        }

        private void OnDisable()
        {
            _actions.Player.RemoveCallbacks(this);
            _actions.Player.Disable();
        }

        void InputSystem_Actions.IPlayerActions.OnMove(InputAction.CallbackContext ctx)
            => MoveInput.Invoke(ctx.ReadValue<Vector2>());

        void InputSystem_Actions.IPlayerActions.OnLook(InputAction.CallbackContext ctx)
            => LookInput.Invoke(ctx.ReadValue<Vector2>());

        void InputSystem_Actions.IPlayerActions.OnJump(InputAction.CallbackContext ctx)
        {
            // Only the performed phase fires, so one press raises JumpInput once rather than also
            // on started and canceled.
            if (ctx.performed)
                JumpInput.Invoke();
        }

        /// <summary>
        /// Sends true only in the performed phase; the started and canceled callbacks both send
        /// false.
        /// </summary>
        void InputSystem_Actions.IPlayerActions.OnSprint(InputAction.CallbackContext ctx)
            => SprintInput.Invoke(ctx.performed);

        /// <summary>
        /// Treated as a hold: started sends true, canceled sends false, and performed sends
        /// nothing.
        /// </summary>
        void InputSystem_Actions.IPlayerActions.OnSlowMo(InputAction.CallbackContext ctx)
        {
            if (ctx.started) SlowMoInput.Invoke(true);
            else if (ctx.canceled) SlowMoInput.Invoke(false);
        }

        /// <summary>
        /// Required by the interface; these actions raise nothing here.
        /// </summary>
        void InputSystem_Actions.IPlayerActions.OnAttack(InputAction.CallbackContext ctx) { }
        void InputSystem_Actions.IPlayerActions.OnInteract(InputAction.CallbackContext ctx) { }
        void InputSystem_Actions.IPlayerActions.OnCrouch(InputAction.CallbackContext ctx) { }
        void InputSystem_Actions.IPlayerActions.OnPrevious(InputAction.CallbackContext ctx) { }
        void InputSystem_Actions.IPlayerActions.OnNext(InputAction.CallbackContext ctx) { }

        public void SetPlayerEnabled(bool enabled)
        {
            // Created lazily so this works even if it is called before OnEnable has run.
            if (_actions == null)
                _actions = new InputSystem_Actions();

            if (enabled) _actions.Player.Enable();
            else _actions.Player.Disable();
        }
    }
}
