// Stands in for the engine's physics: axis-aligned boxes and spheres, overlap tests, triggers and
// character moves that stop short of solid colliders. Rotation and scale are not taken into account.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;

        internal Vector3 middle { get { return transform.position + center; } }
        internal virtual float reach { get { return 0; } }

        // How far p is from the collider, 0 or less inside it.
        internal abstract float Distance(Vector3 p);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;

        internal override float Distance(Vector3 p)
        {
            Vector3 d = p - middle;
            Vector3 o = new Vector3(Mathf.Max(0, System.MathF.Abs(d.x) - size.x / 2),
                                    Mathf.Max(0, System.MathF.Abs(d.y) - size.y / 2),
                                    Mathf.Max(0, System.MathF.Abs(d.z) - size.z / 2));
            return o.magnitude;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius;

        internal override float reach { get { return radius; } }
        internal override float Distance(Vector3 p) { return Vector3.Distance(p, middle) - radius; }
    }

    // A sphere of its radius.
    public class CharacterController : SphereCollider
    {
        // Moves unless the move would overlap a solid collider; then stays and tells the mover's scripts.
        public void Move(Vector3 motion)
        {
            Vector3 to = transform.position + motion;
            foreach (Collider c in Physics.Colliders())
            {
                if (c.isTrigger || c.gameObject == gameObject || c.Distance(to + center) >= radius)
                    continue;
                ControllerColliderHit hit = new ControllerColliderHit();
                hit.gameObject = c.gameObject;
                Engine.SendAll(gameObject, "OnControllerColliderHit", hit);
                return;
            }
            transform.position = to;
        }
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        // True when an active collider on a layer in the mask comes within radius of the segment.
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
        {
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // The distance along a segment to a convex shape has one minimum.
                float lo = 0, hi = 1;
                for (int i = 0; i < 40; i++)
                {
                    float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                    if (c.Distance(Vector3.Lerp(start, end, m1)) < c.Distance(Vector3.Lerp(start, end, m2))) hi = m2; else lo = m1;
                }
                if (c.Distance(Vector3.Lerp(start, end, lo)) < radius)
                    return true;
            }
            return false;
        }

        internal static Collider[] Colliders() { return (Collider[]) Object.FindObjectsOfType(typeof(Collider)); }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.reach > 0) return b.Distance(a.middle) < a.reach;
            if (b.reach > 0) return a.Distance(b.middle) < b.reach;
            BoxCollider x = (BoxCollider) a, y = (BoxCollider) b;
            Vector3 d = x.middle - y.middle;
            return System.MathF.Abs(d.x) < (x.size.x + y.size.x) / 2 && System.MathF.Abs(d.y) < (x.size.y + y.size.y) / 2
                && System.MathF.Abs(d.z) < (x.size.z + y.size.z) / 2;
        }

        // One fixed step: bodies move by their velocity, then a trigger that comes to overlap another
        // collider tells the scripts of both objects.
        internal static void Step(float dt)
        {
            foreach (Rigidbody r in (Rigidbody[]) Object.FindObjectsOfType(typeof(Rigidbody)))
                r.transform.position += r.velocity * dt;
            Collider[] all = Colliders();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !a.gameObject.active
                        || !b.gameObject.active || !Overlap(a, b))
                        continue;
                    touching.Add((a, b));
                    if (s_touching.Contains((a, b)))
                        continue;
                    Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                    Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                }
            }
            s_touching = touching;
        }

        internal static void Reset() { s_touching.Clear(); }
    }
}
