// Stand-in for the Input System's Gamepad, written so that the game's code runs here.
namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
    }
}
