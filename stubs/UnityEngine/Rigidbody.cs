// Stand-in for UnityEngine.Rigidbody, written so that the game's code runs here: Engine moves it by its velocity each fixed step.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;

        public bool isKinematic { get; set; }

        public Vector3 linearVelocity { get; set; }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            linearVelocity += force / mass * Time.fixedDeltaTime;
        }
    }
}
