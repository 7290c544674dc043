// Stand-in for UnityEngine.BoxCollider, written so that the game's code runs here: an axis-aligned box, rotation ignored.
namespace UnityEngine
{
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + Vector3.Scale(center, transform.localScale), Vector3.Scale(size, transform.localScale)); }
        }
    }
}
