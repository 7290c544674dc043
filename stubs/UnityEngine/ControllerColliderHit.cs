// Stand-in for UnityEngine.ControllerColliderHit, written so that the game's code runs here.
namespace UnityEngine
{
    public sealed class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal, Vector3 moveDirection)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.moveDirection = moveDirection;
        }

        public Collider collider { get; }

        public Vector3 point { get; }

        public Vector3 normal { get; }

        public Vector3 moveDirection { get; }
    }
}
