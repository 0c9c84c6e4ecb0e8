// Stand-in for UnityEngine's colliders and Rigidbody, with trigger overlaps found once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    internal static class Triggers
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching.Clear();

        private static bool IsLive(Collider c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

        // Each pair of enabled colliders, at least one a trigger, that starts overlapping gets OnTriggerEnter.
        internal static void Step()
        {
            Collider[] colliders = SceneLoop.objects.Where(go => go.activeInHierarchy)
                                                    .SelectMany(go => go.components.OfType<Collider>()).Where(IsLive).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Neither collider needs a Rigidbody here and only OnTriggerEnter is sent,
                    // never OnTriggerStay or OnTriggerExit, unlike Unity.
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) entered.Add((a, b));
                }
            }
            touching = now;
            foreach ((Collider a, Collider b) in entered)
            {
                Deliver(a, b);
                Deliver(b, a);
            }
        }

        // To the scripts of the collider's object, and to the object of the nearest Rigidbody above it.
        private static void Deliver(Collider self, Collider other)
        {
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            foreach (GameObject go in new[] { self.gameObject, body?.gameObject }.Distinct())
            {
                if (go == null) continue;
                foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!IsLive(self) || !IsLive(other)) return;
                    SceneLoop.Send(script, "OnTriggerEnter", other);
                }
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s1 && b is BoxCollider b1) return Overlap(s1, b1);
            if (a is BoxCollider b2 && b is SphereCollider s2) return Overlap(s2, b2);
            if (a is BoxCollider b3 && b is BoxCollider b4)
            {
                (Vector3 min1, Vector3 max1) = Bounds(b3);
                (Vector3 min2, Vector3 max2) = Bounds(b4);
                // Rotated boxes are compared by their world-axis bounding boxes, so they can
                // overlap here where Unity's exact test finds no contact.
                return min1.x <= max2.x && min2.x <= max1.x && min1.y <= max2.y && min2.y <= max1.y && min1.z <= max2.z && min2.z <= max1.z;
            }
            // Two spheres never overlap here, unlike Unity, which detects sphere against sphere.
            return false;
        }

        // The sphere's centre is brought into the box's own rotated and scaled space.
        private static bool Overlap(SphereCollider sphere, BoxCollider box)
        {
            Vector3 centre = sphere.transform.TransformPoint(sphere.center);
            Vector3 scale = sphere.transform.lossyScale;
            float radius = sphere.radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 local = box.transform.InverseTransformPoint(centre);
            Vector3 half = box.size / 2;
            Vector3 closest = new Vector3(Mathf.Clamp(local.x, box.center.x - half.x, box.center.x + half.x),
                                          Mathf.Clamp(local.y, box.center.y - half.y, box.center.y + half.y),
                                          Mathf.Clamp(local.z, box.center.z - half.z, box.center.z + half.z));
            return (box.transform.TransformPoint(closest) - centre).magnitude <= radius;
        }

        private static (Vector3, Vector3) Bounds(BoxCollider box)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = min * -1;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = box.center + Vector3.Scale(box.size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
                Vector3 p = box.transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min, max);
        }
    }
}
