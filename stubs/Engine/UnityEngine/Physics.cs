// Unity stand-in: the only physics, as shared/ENGINE.md gives it. Gravity moves non-kinematic bodies;
// every pair of active boxes with one such body is tested as axis-aligned boxes, and a pair that
// starts to touch sends OnCollisionEnter to both objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }
    [System.Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public RigidbodyConstraints constraints;

        /// Mass 1: an impulse adds to the velocity.
        public void AddForce(Vector3 force, ForceMode mode) { velocity = velocity + force; }
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public struct ContactPoint { public Vector3 normal; }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static Rigidbody Body(BoxCollider box)
        {
            var rb = box.GetComponent<Rigidbody>();
            return rb != null && !rb.isKinematic ? rb : null;
        }

        internal static void Step(float dt)
        {
            foreach (var rb in PlayerLoop.Components<Rigidbody>().Where(r => !r.isKinematic && !Doomed(r)))
            {
                if (rb.useGravity) rb.velocity.y -= 9.81f * dt;
                Vector3 v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.transform.position = rb.transform.position + v * dt;
            }

            var boxes = PlayerLoop.Components<BoxCollider>().Where(box => !Doomed(box)).ToList();
            var bodies = boxes.ToDictionary(box => box, Body);
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            var enters = new List<(BoxCollider, BoxCollider, Vector3)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (a.gameObject == b.gameObject || (bodies[a] == null && bodies[b] == null)) continue;
                    Vector3 ca = Center(a), cb = Center(b), ha = Half(a), hb = Half(b);
                    var overlap = new float[3];
                    int axis = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        overlap[k] = ha[k] + hb[k] - System.Math.Abs(ca[k] - cb[k]);
                        if (overlap[k] < overlap[axis]) axis = k;
                    }
                    if (overlap.Min() < -1e-4f) continue;
                    var normal = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0) * Mathf.Sign(ca[axis] - cb[axis]);
                    Stand(a, bodies[a], normal, overlap[axis]);
                    Stand(b, bodies[b], -normal, overlap[axis]);
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) enters.Add((a, b, normal));
                }
            touching = now;
            foreach (var (a, b, normal) in enters)
            {
                Enter(a, b, normal);
                Enter(b, a, -normal);
            }
        }

        /// Passed to Destroy, itself or an object above it: gone from physics before the end of the frame.
        static bool Doomed(Component c)
        {
            if (PlayerLoop.toDestroy.Contains(c)) return true;
            for (var t = c.transform; t != null; t = t.parent)
                if (PlayerLoop.toDestroy.Contains(t.gameObject)) return true;
            return false;
        }

        /// A body resting on the other box is set on its top, its fall stopped.
        static void Stand(BoxCollider box, Rigidbody rb, Vector3 normal, float depth)
        {
            if (rb == null || normal.y <= 0) return;
            box.transform.position = box.transform.position + Vector3.up * depth;
            if (rb.velocity.y < 0) rb.velocity.y = 0;
        }

        static void Enter(BoxCollider box, BoxCollider other, Vector3 normal)
        {
            if (!box || !other) return;
            var collision = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { normal = normal } } };
            PlayerLoop.SendAll(box.gameObject, "OnCollisionEnter", collision);
        }

        static Vector3 Center(BoxCollider box) { return box.transform.position + Vector3.Scale(box.center, box.transform.localScale); }
        static Vector3 Half(BoxCollider box) { return Vector3.Scale(box.size, box.transform.localScale) * 0.5f; }
    }
}
