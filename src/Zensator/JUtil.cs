using System;
using System.Web;
using UnityEngine;

namespace Zensator
{
    public static class JUtil
    {
        /// <summary>
        /// Exact type: a subclass of T does not count.
        /// </summary>
        public static bool IsSameType<T>(object obj)
        {
            return null != obj && obj.GetType() == typeof(T);
        }

        /// <summary>
        /// The world-space box holding the 8 corners of a box in t's local space.
        /// </summary>
        public static Bounds TransformBounds(Transform t, Bounds localBounds)
        {
            return cornersBounds(localBounds, t.TransformPoint);
        }

        /// <summary>
        /// The box in t's local space holding the 8 corners of a world-space box.
        /// </summary>
        public static Bounds InverseTransformBounds(Transform t, Bounds worldBounds)
        {
            return cornersBounds(worldBounds, t.InverseTransformPoint);
        }

        /// <summary>
        /// The bounds, in go's local space, of the renderers on it and its children. A zero box
        /// at the local origin when there is none.
        /// </summary>
        public static Bounds FindBoundingBox(GameObject go)
        {
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            if (0 == renderers.Length)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }

            Bounds bounds = InverseTransformBounds(go.transform, renderers[0].bounds);
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(InverseTransformBounds(go.transform, renderers[i].bounds));
            }
            return bounds;
        }

        /// <summary>
        /// Adds a child "DebugBoundsLine" whose LineRenderer draws the 12 edges of the box (in the
        /// parent's space) as one line through its corners.
        /// </summary>
        public static GameObject MakeBoundingBoxLine(Bounds localBounds, Transform parent)
        {
            GameObject go = new GameObject("DebugBoundsLine");
            go.transform.SetParent(parent, false);

            Vector3 a = localBounds.min;
            Vector3 b = localBounds.max;
            // Bottom face, up one edge, top face, then the three other uprights (going back along
            // a face edge between them).
            Vector3[] points =
            {
                new Vector3(a.x, a.y, a.z),
                new Vector3(b.x, a.y, a.z),
                new Vector3(b.x, a.y, b.z),
                new Vector3(a.x, a.y, b.z),
                new Vector3(a.x, a.y, a.z),
                new Vector3(a.x, b.y, a.z),
                new Vector3(b.x, b.y, a.z),
                new Vector3(b.x, b.y, b.z),
                new Vector3(a.x, b.y, b.z),
                new Vector3(a.x, b.y, a.z),
                new Vector3(b.x, b.y, a.z),
                new Vector3(b.x, a.y, a.z),
                new Vector3(b.x, a.y, b.z),
                new Vector3(b.x, b.y, b.z),
                new Vector3(a.x, b.y, b.z),
                new Vector3(a.x, a.y, b.z),
            };

            LineRenderer line = go.AddComponent<LineRenderer>();
            line.useWorldSpace = false;
            line.positionCount = points.Length;
            line.SetPositions(points);
            return go;
        }

        /// <summary>
        /// Distance on the ground plane: y is ignored.
        /// </summary>
        public static float DistanceXZ(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x;
            float z = a.z - b.z;
            return Mathf.Sqrt(x * x + z * z);
        }

        /// <summary>
        /// Animation frames to seconds, at 30 frames a second.
        /// </summary>
        public static float FrameToTime(int frames)
        {
            return frames / 30f;
        }

        /// <summary>
        /// The number in the page address's "stage" query value; 0 when absent or not a number.
        /// </summary>
        public static int GetStageInUrl()
        {
            Uri uri;
            if (false == Uri.TryCreate(Application.absoluteURL, UriKind.Absolute, out uri))
                return 0;

            int stage;
            if (false == int.TryParse(HttpUtility.ParseQueryString(uri.Query)["stage"], out stage))
                return 0;

            return stage;
        }

        private static Bounds cornersBounds(Bounds box, Func<Vector3, Vector3> toSpace)
        {
            Vector3 e = box.extents;
            Bounds bounds = new Bounds(toSpace(box.center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3(0 == (i & 1) ? -e.x : e.x, 0 == (i & 2) ? -e.y : e.y, 0 == (i & 4) ? -e.z : e.z);
                bounds.Encapsulate(toSpace(box.center + corner));
            }
            return bounds;
        }
    }
}
