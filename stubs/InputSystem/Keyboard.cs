// Stand-in for the Input System's Keyboard, written so that the game's code runs here.
namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
    }
}
