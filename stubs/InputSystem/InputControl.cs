// Stand-in for the Input System's InputControl, written so that the game's code runs here.
namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        // What InputDriver.Set holds, and the last two samples of it; a button is (value, 0).
        internal Vector2 held;
        internal Vector2 current;
        internal Vector2 previous;

        internal InputControl(InputDevice device)
        {
            this.device = device;
        }

        public InputDevice device { get; }
    }
}
