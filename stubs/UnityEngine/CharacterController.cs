// Stand-in for UnityEngine.CharacterController, written so that the game's code runs here: an upright capsule.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public Vector3 center { get; set; }

        public float skinWidth { get; set; } = 0.08f;

        public bool isGrounded { get; private set; }

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, new Vector3(radius * 2f, height, radius * 2f)); }
        }

        // Moves, then pushes the capsule out of each box it overlaps along the shallowest way out.
        public void Move(Vector3 motion)
        {
            if (!enabled)
            {
                return;
            }
            transform.position += motion;
            isGrounded = false;
            var hits = new List<ControllerColliderHit>();
            float half = Mathf.Max(0f, height * 0.5f - radius);
            foreach (BoxCollider box in Physics.Colliders(~0, QueryTriggerInteraction.Ignore))
            {
                Vector3 middle = transform.position + center;
                Vector3 top = middle + Vector3.up * half, bottom = middle - Vector3.up * half;
                if (box.transform.IsChildOf(transform) || !Physics.Penetration(box.bounds, top, bottom, radius, out Vector3 push, out Vector3 point))
                {
                    continue;
                }
                transform.position += push;
                isGrounded |= push.y > 0f;
                hits.Add(new ControllerColliderHit(box, point, push.normalized, motion.normalized));
            }
            foreach (ControllerColliderHit hit in hits)
            {
                Engine.SendToObject(gameObject, "OnControllerColliderHit", hit);
            }
        }
    }
}
