// Stand-in for UnityEngine.Bounds, written so that the game's code runs here.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 low = min, high = max;
            return new Vector3(Mathf.Clamp(point.x, low.x, high.x), Mathf.Clamp(point.y, low.y, high.y), Mathf.Clamp(point.z, low.z, high.z));
        }
    }
}
