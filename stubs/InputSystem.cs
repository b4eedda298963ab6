// Stand-in for Unity's Input System package (UnityEngine.InputSystem): not the package, a plain replacement with
// the members that the game calls, and InputSystem.Set, the stand-in's own entry that plays the devices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public event Action<CallbackContext> started, performed, canceled;
        internal string path;

        public InputAction(string binding)
        {
            path = binding;
        }

        public void Enable()
        {
            InputSystem.enabled.Add(this);
        }

        public void Disable()
        {
            InputSystem.enabled.Remove(this);
        }

        internal void Raise(bool wasActuated, object value)
        {
            CallbackContext context = new CallbackContext { value = value };
            bool actuated = InputSystem.Actuated(value);
            if (actuated && !wasActuated)
                started?.Invoke(context);
            if (actuated)
                performed?.Invoke(context);
            else if (wasActuated)
                canceled?.Invoke(context);
        }

        public struct CallbackContext
        {
            internal object value;
            public T ReadValue<T>() where T : struct => (T)value;
        }
    }

    public static class InputSystem
    {
        internal static HashSet<InputAction> enabled = new HashSet<InputAction>();
        internal static Dictionary<string, object> controls = new Dictionary<string, object>();

        internal static bool Actuated(object value) => value is Vector2 v ? v != Vector2.zero : value is float f && f != 0;

        /// <summary>
        /// Sets the control at the path (a button to 1f or 0f, a stick or the pointer to a Vector2): an action bound to
        /// it starts when it leaves rest, is performed while it is off rest and is canceled when it comes back.
        /// </summary>
        public static void Set(string path, object value)
        {
            bool wasActuated = Actuated(controls.GetValueOrDefault(path));
            controls[path] = value;
            foreach (InputAction action in enabled.Where(a => a.path == path).ToList())
                action.Raise(wasActuated, value);
        }
    }

    public class Mouse
    {
        public static Mouse current = new Mouse();
        public Vector2Control position = new Vector2Control();
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => InputSystem.controls.GetValueOrDefault("<Mouse>/position") is Vector2 v ? v : Vector2.zero;
    }
}
