// Stand-in for the Input System's Mouse, written so that the game's code runs here.
namespace UnityEngine.InputSystem
{
    public class Mouse : Pointer
    {
    }
}
