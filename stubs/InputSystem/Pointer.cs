// Stand-in for the Input System's Pointer, written so that the game's code runs here.
namespace UnityEngine.InputSystem
{
    public class Pointer : InputDevice
    {
    }
}
