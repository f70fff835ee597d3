// Stand-in for the Unity engine (UnityEngine): colliders, physics queries and layers.
// Every shape is tested by its axis-aligned world bounds; there is no simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The shape's box in local space.
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        public virtual Bounds bounds => WorldBox.Of(transform, LocalCenter, LocalSize);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!WorldBox.RayHit(ray, bounds, maxDistance, out float distance, out Vector3 normal))
                return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Vector3 LocalCenter => center;
        // Along the Y axis (Unity's default direction).
        internal override Vector3 LocalSize
        {
            get
            {
                float d = radius * 2f, h = Mathf.Max(height, d);
                return new Vector3(d, h, d);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    // Box helpers shared by colliders and renderers.
    internal static class WorldBox
    {
        // Axis-aligned world bounds of a local box under the transform.
        internal static Bounds Of(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            return Of(center, size * 0.5f, m.MultiplyPoint3x4);
        }

        // Axis-aligned bounds of the corners of a box (centre, half extents) mapped by toWorld.
        internal static Bounds Of(Vector3 center, Vector3 e, System.Func<Vector3, Vector3> toWorld)
        {
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                Vector3 p = toWorld(corner);
                min = i == 0 ? p : Vector3.Min(min, p);
                max = i == 0 ? p : Vector3.Max(max, p);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }

        // Slab test. A ray starting inside the box does not hit it, as in Unity.
        internal static bool RayHit(Ray ray, Bounds b, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 lo = b.min, hi = b.max;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { lo.x, lo.y, lo.z };
            float[] max = { hi.x, hi.y, hi.z };
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int nearAxis = -1;
            for (int a = 0; a < 3; a++)
            {
                if (d[a] == 0f)
                {
                    if (o[a] < min[a] || o[a] > max[a])
                        return false;
                    continue;
                }
                float t1 = (min[a] - o[a]) / d[a];
                float t2 = (max[a] - o[a]) / d[a];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tNear) { tNear = t1; nearAxis = a; }
                if (t2 < tFar) tFar = t2;
            }
            if (nearAxis < 0 || tNear > tFar || tNear < 0f || tNear > maxDistance)
                return false;
            distance = tNear;
            float side = d[nearAxis] > 0f ? -1f : 1f;
            normal = nearAxis == 0 ? new Vector3(side, 0f, 0f) : nearAxis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
            return true;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;
        /// <summary>
        /// This is read-only in this stub, whereas Unity's Physics.gravity can also be set.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        // The enabled colliders of active objects that pass the layer mask and trigger rule.
        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled)
                    continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // UseGlobal lets triggers through, as Unity does with queriesHitTriggers at its
                // default. This stub has no such setting to change it.
                if (c.isTrigger && q == QueryTriggerInteraction.Ignore)
                    continue;
                list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// The default mask here is DefaultRaycastLayers, so colliders on Ignore Raycast are left
        /// out unless a mask is given. Unity's OverlapSphere defaults to AllLayers instead.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(position, b.max));
                if ((closest - position).sqrMagnitude <= radius * radius)
                    result.Add(c);
            }
            return result.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Axis-aligned bounds of the oriented box.
            Bounds box = WorldBox.Of(Vector3.zero, halfExtents, corner => center + orientation * corner);

            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (box.Intersects(c.bounds))
                    result.Add(c);
            }
            return result.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction.normalized), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>();

        // Built-in names have Unity's numbers; each new name gets the next free one from 8 up.
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
            }
            // An unknown name gets a layer here, unlike Unity, where NameToLayer returns -1 for a
            // name not defined among the project's layers.
            if (!s_layers.TryGetValue(layerName, out int layer))
            {
                layer = 8 + s_layers.Count;
                s_layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
                mask |= 1 << NameToLayer(name);
            return mask;
        }

        internal static void ResetLayers()
        {
            s_layers.Clear();
        }
    }
}
