// Stand-in for UnityEngine.Physics, written so that the game's code runs here: queries see the enabled box colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            // Here and in OverlapCapsule each collider is tested as the axis-aligned box between
            // its bounds' min and max, with no orientation, while Unity tests a box collider's own
            // oriented shape.
            foreach (BoxCollider box in Colliders(layerMask, queryTriggerInteraction))
            {
                if (Cast(box.bounds, origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance };
                }
            }
            return found;
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Colliders(layerMask, queryTriggerInteraction).FindAll(box => Penetration(box.bounds, point0, point1, radius, out _, out _)).ToArray();
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Collider[] found = OverlapCapsule(point0, point1, radius, layerMask, queryTriggerInteraction);
            int count = System.Math.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }

        internal static List<BoxCollider> Colliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return new List<BoxCollider>(Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None)).FindAll(box =>
                box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0 && !(box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore));
        }

        // The slab test; a ray that starts inside the box does not hit it.
        private static bool Cast(Bounds box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-8f)
                {
                    if (origin[axis] < box.min[axis] || origin[axis] > box.max[axis])
                    {
                        far = float.NegativeInfinity;
                    }
                    continue;
                }
                float enter = (box.min[axis] - origin[axis]) / direction[axis], exit = (box.max[axis] - origin[axis]) / direction[axis];
                if (enter > exit)
                {
                    (enter, exit) = (exit, enter);
                }
                if (enter > near)
                {
                    near = enter;
                    normal = Vector3.zero;
                    normal[axis] = direction[axis] > 0f ? -1f : 1f;
                }
                far = Mathf.Min(far, exit);
            }
            distance = near;
            return near >= 0f && near <= far;
        }

        // How far a capsule must move to leave a box, and the box's point nearest to it.
        internal static bool Penetration(Bounds box, Vector3 point0, Vector3 point1, float radius, out Vector3 push, out Vector3 contact)
        {
            // The distance to a box is convex along the segment, so a ternary search finds its nearest point.
            float low = 0f, high = 1f;
            for (int i = 0; i < 40; i++)
            {
                float a = low + (high - low) / 3f, b = high - (high - low) / 3f;
                if ((Vector3.Lerp(point0, point1, a) - box.ClosestPoint(Vector3.Lerp(point0, point1, a))).sqrMagnitude
                    < (Vector3.Lerp(point0, point1, b) - box.ClosestPoint(Vector3.Lerp(point0, point1, b))).sqrMagnitude)
                {
                    high = b;
                }
                else
                {
                    low = a;
                }
            }
            Vector3 nearest = Vector3.Lerp(point0, point1, (low + high) * 0.5f);
            contact = box.ClosestPoint(nearest);
            float distance = Vector3.Distance(nearest, contact);
            push = Vector3.zero;
            if (distance >= radius - 1e-4f)
            {
                return false;
            }
            if (distance > 1e-5f)
            {
                push = (nearest - contact) / distance * (radius - distance);
                return true;
            }
            // The axis itself is inside: leave through the face that needs the least travel.
            float best = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = box.max[axis] + radius - Mathf.Min(point0[axis], point1[axis]);
                float down = Mathf.Max(point0[axis], point1[axis]) + radius - box.min[axis];
                if (Mathf.Min(up, down) < best)
                {
                    best = Mathf.Min(up, down);
                    push = Vector3.zero;
                    push[axis] = up < down ? up : -down;
                }
            }
            return true;
        }
    }
}
