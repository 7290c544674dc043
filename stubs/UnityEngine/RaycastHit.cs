// Stand-in for UnityEngine.RaycastHit, written so that the game's code runs here.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }

        public Vector3 normal { get; internal set; }

        public float distance { get; internal set; }
    }
}
