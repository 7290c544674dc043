// Stand-in for the Input System's InputDriver, written so that the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    // Not part of the Input System: tests and the engine loop drive input through it.
    public static class InputDriver
    {
        private static readonly InputDevice[] devices = { new Keyboard(), new Mouse(), new Gamepad() };

        public static void Set(string path, float value)
        {
            Set(path, new Vector2(value, 0f));
        }

        public static void Set(string path, Vector2 value)
        {
            List<InputControl> found = Resolve(path);
            if (found.Count == 0)
            {
                // A mistyped path would otherwise do nothing, silently.
                throw new ArgumentException("No control matches " + path, nameof(path));
            }
            foreach (InputControl control in found)
            {
                control.held = value;
            }
        }

        public static void ReleaseAll()
        {
            foreach (InputDevice device in devices)
            {
                foreach (InputControl control in device.controls.Values)
                {
                    control.held = Vector2.zero;
                }
            }
        }

        internal static void Sample()
        {
            foreach (InputDevice device in devices)
            {
                foreach (InputControl control in device.controls.Values)
                {
                    control.previous = control.current;
                    control.current = control.held;
                }
            }
        }

        // "<Layout>/control": a base layout such as Pointer matches derived devices such as Mouse.
        internal static List<InputControl> Resolve(string path)
        {
            var found = new List<InputControl>();
            int close = path.IndexOf('>');
            if (!path.StartsWith("<") || close < 0 || close + 2 > path.Length)
            {
                return found;
            }
            Type layout = Type.GetType("UnityEngine.InputSystem." + path.Substring(1, close - 1), false, true);
            string controlName = path.Substring(close + 2);
            foreach (InputDevice device in devices)
            {
                if (layout != null && layout.IsInstanceOfType(device))
                {
                    found.Add(device.GetControl(controlName));
                }
            }
            return found;
        }
    }
}
