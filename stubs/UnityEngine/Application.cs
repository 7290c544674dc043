// Stand-in for UnityEngine.Application, written so that the game's code runs here.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }
}
