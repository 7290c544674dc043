// Stand-in for PurrNet's UnityProxy, written so that the game's code runs here.
using UnityEngine;

namespace PurrNet
{
    public static class UnityProxy
    {
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Object.Instantiate(original, parent);
        }
    }
}
