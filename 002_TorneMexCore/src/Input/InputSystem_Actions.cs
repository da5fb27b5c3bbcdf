// The class Unity's Input System generates from the project's input actions (the Player map).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// Holds one InputActionMap named "Player" with ten actions, plus the list of receivers hooked to
/// them. Dispose releases the map.
/// </summary>
public class InputSystem_Actions : IDisposable
{
    private readonly InputActionMap _player;
    /// <summary>
    /// Lists the receivers whose handlers are subscribed right now. SetCallbacks and
    /// RemoveCallbacks keep this list in step with the subscriptions, so an instance is only
    /// unhooked if it appears here.
    /// </summary>
    private readonly List<IPlayerActions> _playerCallbacks = new();
    /// <summary>
    /// Each action is filled once in the constructor, so every PlayerActions from this wrapper
    /// returns the same InputAction objects. Move and Look are Value actions; the other eight are
    /// Buttons.
    /// </summary>
    private readonly InputAction _move, _look, _attack, _interact, _crouch, _jump, _previous, _next, _sprint, _slowMo;

    public InputSystem_Actions()
    {
        // The map starts disabled, so no action raises events until Player.Enable is called.
        _player = new InputActionMap("Player");
        _move = _player.AddAction("Move", InputActionType.Value);
        _look = _player.AddAction("Look", InputActionType.Value);
        _attack = _player.AddAction("Attack", InputActionType.Button);
        _interact = _player.AddAction("Interact", InputActionType.Button);
        _crouch = _player.AddAction("Crouch", InputActionType.Button);
        _jump = _player.AddAction("Jump", InputActionType.Button);
        _previous = _player.AddAction("Previous", InputActionType.Button);
        _next = _player.AddAction("Next", InputActionType.Button);
        _sprint = _player.AddAction("Sprint", InputActionType.Button);
        _slowMo = _player.AddAction("SlowMo", InputActionType.Button);
    }

    public void Dispose() => _player.Dispose();

    /// <summary>
    /// Builds a new struct on every read. The struct holds only a reference back to this wrapper,
    /// so all copies act on the same map and callback list.
    /// </summary>
    public PlayerActions Player => new(this);

    public readonly struct PlayerActions
    {
        private readonly InputSystem_Actions _wrapper;

        public PlayerActions(InputSystem_Actions wrapper) { _wrapper = wrapper; }

        public InputAction Move => _wrapper._move;
        public InputAction Look => _wrapper._look;
        public InputAction Attack => _wrapper._attack;
        public InputAction Interact => _wrapper._interact;
        public InputAction Crouch => _wrapper._crouch;
        public InputAction Jump => _wrapper._jump;
        public InputAction Previous => _wrapper._previous;
        public InputAction Next => _wrapper._next;
        public InputAction Sprint => _wrapper._sprint;
        public InputAction SlowMo => _wrapper._slowMo;

        public void Enable() => _wrapper._player.Enable();
        public void Disable() => _wrapper._player.Disable();

        /// <summary>
        /// Replaces every registered callback instance with this one; null only clears them.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance)
        {
            // Walks a ToArray copy because RemoveCallbacks removes from this same list. A foreach
            // over the live List would throw on that change.
            foreach (var registered in _wrapper._playerCallbacks.ToArray())
                RemoveCallbacks(registered);
            // A null instance therefore leaves no receiver hooked at all.
            if (instance == null)
                return;

            // The instance is listed before it is hooked, so a later RemoveCallbacks or
            // SetCallbacks finds it and unhooks every handler.
            _wrapper._playerCallbacks.Add(instance);
            Hook(instance, true);
        }

        public void RemoveCallbacks(IPlayerActions instance)
        {
            // Remove returns false for an instance that was never added, so it is left alone and
            // no handler is removed twice.
            if (_wrapper._playerCallbacks.Remove(instance))
                Hook(instance, false);
        }

        /// <summary>
        /// Wires or unwires each of the ten interface methods to its matching action.
        /// </summary>
        private void Hook(IPlayerActions instance, bool add)
        {
            Hook(Move, instance.OnMove, add);
            Hook(Look, instance.OnLook, add);
            Hook(Attack, instance.OnAttack, add);
            Hook(Interact, instance.OnInteract, add);
            Hook(Crouch, instance.OnCrouch, add);
            Hook(Jump, instance.OnJump, add);
            Hook(Previous, instance.OnPrevious, add);
            Hook(Next, instance.OnNext, add);
            Hook(Sprint, instance.OnSprint, add);
            Hook(SlowMo, instance.OnSlowMo, add);
        }

        /// <summary>
        /// Each callback hears all three phases, as the generated code wires it.
        /// </summary>
        private static void Hook(InputAction action, Action<InputAction.CallbackContext> callback, bool add)
        {
            // One delegate is attached to started, performed and canceled. The -= branch works
            // because delegates made from the same instance and method compare equal.
            if (add)
            {
                action.started += callback;
                action.performed += callback;
                action.canceled += callback;
            }
            else
            {
                action.started -= callback;
                action.performed -= callback;
                action.canceled -= callback;
            }
        }
    }

    /// <summary>
    /// Receives the callback context for each Player action in all three phases.
    /// </summary>
    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnLook(InputAction.CallbackContext context);
        void OnAttack(InputAction.CallbackContext context);
        void OnInteract(InputAction.CallbackContext context);
        void OnCrouch(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnPrevious(InputAction.CallbackContext context);
        void OnNext(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
        void OnSlowMo(InputAction.CallbackContext context);
    }
}
