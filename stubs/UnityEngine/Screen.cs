// Stand-in for UnityEngine.Screen, written so that the game's code runs here.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
