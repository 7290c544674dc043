// Stand-in for the Input System's InputActionMap, written so that the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        internal InputActionMap(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public InputAction FindAction(string name, bool throwIfNotFound = false)
        {
            InputAction found = actions.Find(action => string.Equals(action.name, name, StringComparison.OrdinalIgnoreCase));
            if (found == null && throwIfNotFound)
            {
                throw new ArgumentException("No action " + name + " in map " + this.name, nameof(name));
            }
            return found;
        }

        public void Enable()
        {
            foreach (InputAction action in actions)
            {
                action.enabled = true;
            }
        }

        public void Disable()
        {
            foreach (InputAction action in actions)
            {
                action.enabled = false;
            }
        }
    }
}
