// Stand-in for the Input System's InputAction, written so that the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        // Each binding is one control, or the up, down, left, right parts of a 2DVector composite.
        internal readonly List<InputControl[]> bindings = new List<InputControl[]>();
        internal bool enabled;

        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public InputControl activeControl
        {
            get
            {
                Evaluate(false, out InputControl control);
                return control;
            }
        }

        public T ReadValue<T>() where T : struct
        {
            Vector2 value = Evaluate(false, out _);
            if (typeof(T) == typeof(Vector2))
            {
                return (T)(object)value;
            }
            if (typeof(T) == typeof(float))
            {
                return (T)(object)value.x;
            }
            // Any type other than Vector2 or float throws here, whereas the Input System reads any
            // value type that matches the bound controls.
            throw new NotSupportedException("ReadValue<" + typeof(T).Name + "> is not stood in for.");
        }

        public bool IsPressed()
        {
            return Evaluate(false, out _).magnitude >= 0.5f;
        }

        public bool WasPressedThisFrame()
        {
            return IsPressed() && Evaluate(true, out _).magnitude < 0.5f;
        }

        public bool WasReleasedThisFrame()
        {
            return !IsPressed() && Evaluate(true, out _).magnitude >= 0.5f;
        }

        // The binding with the largest magnitude wins, in this frame's sample or the previous one.
        private Vector2 Evaluate(bool previousFrame, out InputControl control)
        {
            Vector2 best = Vector2.zero;
            control = null;
            if (!enabled)
            {
                return best;
            }
            foreach (InputControl[] binding in bindings)
            {
                bool composite = binding.Length == 4;
                // The four parts are combined without normalizing, so a diagonal reads about 1.41
                // long here; the Input System's 2DVector composite normalizes it by default.
                Vector2 value = composite
                    ? new Vector2(Read(binding[3], previousFrame).x - Read(binding[2], previousFrame).x,
                        Read(binding[0], previousFrame).x - Read(binding[1], previousFrame).x)
                    : Read(binding[0], previousFrame);
                InputControl driver = composite ? Array.Find(binding, part => Read(part, previousFrame).x > 0f) : binding[0];
                if (value.sqrMagnitude > best.sqrMagnitude)
                {
                    best = value;
                    control = driver;
                }
            }
            return best;
        }

        private static Vector2 Read(InputControl control, bool previousFrame)
        {
            if (control == null)
            {
                return Vector2.zero;
            }
            return previousFrame ? control.previous : control.current;
        }
    }
}
