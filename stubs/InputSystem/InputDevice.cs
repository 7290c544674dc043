// Stand-in for the Input System's InputDevice, written so that the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract class InputDevice
    {
        // Controls are made when a binding or InputDriver.Set first names them.
        internal readonly Dictionary<string, InputControl> controls =
            new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        internal InputControl GetControl(string controlName)
        {
            if (!controls.TryGetValue(controlName, out InputControl control))
            {
                control = new InputControl(this);
                controls.Add(controlName, control);
            }
            return control;
        }
    }
}
