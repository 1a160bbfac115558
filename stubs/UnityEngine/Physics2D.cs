// Stand-in for UnityEngine.Physics2D: ray and overlap queries against the live 2D colliders, and trigger messages at each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private const float Tolerance = 1e-5f;

        /// <summary>
        /// No method of this stub ever sets a bit here, so GetIgnoreLayerCollision always returns
        /// false; Unity reads the configurable layer collision matrix.
        /// </summary>
        private static readonly int[] ignoredLayerCollisions = new int[32];
        private static List<Contact> contacts = new List<Contact>();

        internal static bool queriesHitTriggers { get; set; } = true;
        internal static bool queriesStartInColliders { get; set; } = true;

        internal static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (ignoredLayerCollisions[layer1] & (1 << layer2)) != 0;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            if (float.IsNaN(distance) || distance < 0f)
            {
                distance = 0f;
            }
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in QueryColliders(layerMask, minDepth, maxDepth))
            {
                Shape shape = collider.GetShape();
                if (shape == null)
                {
                    continue;
                }
                if (shape.Contains(origin))
                {
                    if (queriesStartInColliders)
                    {
                        hits.Add(new RaycastHit2D(collider, origin, -dir, 0f, 0f));
                    }
                    continue;
                }
                if (dir == Vector2.zero)
                {
                    continue;
                }
                float t;
                Vector2 normal;
                if (shape.Raycast(origin, dir, distance, out t, out normal))
                {
                    float fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
                    hits.Add(new RaycastHit2D(collider, origin + dir * t, normal, t, fraction));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask, minDepth, maxDepth);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapShape(Shape.Circle(point, 0f), layerMask, minDepth, maxDepth);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Collider2D[] all = OverlapBoxAll(point, size, angle, layerMask, minDepth, maxDepth);
            return all.Length > 0 ? all[0] : null;
        }

        internal static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Quaternion rotation = Quaternion.Euler(0f, 0f, angle);
            float hx = size.x / 2f;
            float hy = size.y / 2f;
            Vector2[] corners = new Vector2[]
            {
                point + (Vector2)(rotation * new Vector3(-hx, -hy, 0f)),
                point + (Vector2)(rotation * new Vector3(hx, -hy, 0f)),
                point + (Vector2)(rotation * new Vector3(hx, hy, 0f)),
                point + (Vector2)(rotation * new Vector3(-hx, hy, 0f))
            };
            return OverlapShape(Shape.Polygon(corners), layerMask, minDepth, maxDepth);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapShape(Shape.Circle(point, Mathf.Max(0f, radius)), layerMask, minDepth, maxDepth);
        }

        /// <summary>
        /// The step argument is ignored and no body is moved, while Unity advances the simulation
        /// by that step. Here a call only re-evaluates overlaps and sends trigger enter, stay and
        /// exit messages.
        /// </summary>
        internal static bool Simulate(float step)
        {
            List<Collider2D> colliders = new List<Collider2D>();
            List<Shape> shapes = new List<Shape>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Collider2D collider in LiveColliders())
            {
                Rigidbody2D body = collider.attachedRigidbody;
                if (body != null && !body.simulated)
                {
                    continue;
                }
                Shape shape = collider.GetShape();
                if (shape == null)
                {
                    continue;
                }
                colliders.Add(collider);
                shapes.Add(shape);
                bodies.Add(body);
            }

            List<Contact> current = new List<Contact>();
            HashSet<Contact> currentSet = new HashSet<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Pairs where neither collider is a trigger are skipped. This stub sends no
                    // OnCollision messages and resolves no solid contacts, unlike Unity, which
                    // does both.
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    if (bodies[i] == null && bodies[j] == null)
                    {
                        continue;
                    }
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
                    {
                        continue;
                    }
                    if (!shapes[i].Bounds.Overlaps(shapes[j].Bounds) || !Shape.Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    Contact contact = new Contact(a, b);
                    if (currentSet.Add(contact))
                    {
                        current.Add(contact);
                    }
                }
            }

            List<Contact> previous = contacts;
            HashSet<Contact> previousSet = new HashSet<Contact>(previous);
            contacts = current;

            foreach (Contact contact in previous)
            {
                if (!currentSet.Contains(contact))
                {
                    Send(contact.a, "OnTriggerExit2D", contact.b);
                    Send(contact.b, "OnTriggerExit2D", contact.a);
                }
            }
            foreach (Contact contact in current)
            {
                if (!previousSet.Contains(contact))
                {
                    Send(contact.a, "OnTriggerEnter2D", contact.b);
                    Send(contact.b, "OnTriggerEnter2D", contact.a);
                }
            }
            foreach (Contact contact in current)
            {
                if (previousSet.Contains(contact))
                {
                    Send(contact.a, "OnTriggerStay2D", contact.b);
                    Send(contact.b, "OnTriggerStay2D", contact.a);
                }
            }
            return true;
        }

        internal static void Reset()
        {
            contacts = new List<Contact>();
        }

        private static void Send(Collider2D target, string message, Collider2D other)
        {
            if (target == null || target.gameObject == null || !target.gameObject.activeInHierarchy)
            {
                return;
            }
            GameObject own = target.gameObject;
            Rigidbody2D body = target.attachedRigidbody;
            own.SendMessageToBehaviours(message, other);
            if (body != null && body.gameObject != null && !ReferenceEquals(body.gameObject, own) && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessageToBehaviours(message, other);
            }
        }

        private static IEnumerable<Collider2D> LiveColliders()
        {
            foreach (GameObject gameObject in GameObject.AllLive.ToList())
            {
                if (gameObject == null || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider2D collider in gameObject.GetComponents<Collider2D>())
                {
                    if (collider != null && collider.enabled)
                    {
                        yield return collider;
                    }
                }
            }
        }

        private static List<Collider2D> QueryColliders(int layerMask, float minDepth, float maxDepth)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D collider in LiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (collider.isTrigger && !queriesHitTriggers)
                {
                    continue;
                }
                float z = collider.transform.position.z;
                if (z < minDepth || z > maxDepth)
                {
                    continue;
                }
                Rigidbody2D body = collider.attachedRigidbody;
                if (body != null && !body.simulated)
                {
                    continue;
                }
                result.Add(collider);
            }
            return result;
        }

        private static Collider2D[] OverlapShape(Shape query, int layerMask, float minDepth, float maxDepth)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in QueryColliders(layerMask, minDepth, maxDepth))
            {
                Shape shape = collider.GetShape();
                if (shape != null && Shape.Overlap(shape, query))
                {
                    found.Add(collider);
                }
            }
            return found.OrderBy(c => c.transform.position.z).ToArray();
        }

        private readonly struct Contact : IEquatable<Contact>
        {
            public readonly Collider2D a;
            public readonly Collider2D b;

            public Contact(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Contact other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is Contact c && Equals(c);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        internal sealed class Shape
        {
            private bool isCircle;
            private Vector2 center;
            private float radius;
            private Vector2[] points;

            public Rect Bounds { get; private set; }

            public static Shape Circle(Vector2 center, float radius)
            {
                Shape s = new Shape();
                s.isCircle = true;
                s.center = center;
                s.radius = radius;
                s.Bounds = Rect.MinMaxRect(center.x - radius - Tolerance, center.y - radius - Tolerance, center.x + radius + Tolerance, center.y + radius + Tolerance);
                return s;
            }

            public static Shape Polygon(Vector2[] corners)
            {
                float area = 0f;
                for (int i = 0; i < corners.Length; i++)
                {
                    Vector2 p = corners[i];
                    Vector2 q = corners[(i + 1) % corners.Length];
                    area += p.x * q.y - q.x * p.y;
                }
                if (Math.Abs(area) < 1e-12f)
                {
                    return null;
                }
                if (area < 0f)
                {
                    Array.Reverse(corners);
                }
                Shape s = new Shape();
                s.points = corners;
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity, maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
                foreach (Vector2 p in corners)
                {
                    minX = Math.Min(minX, p.x);
                    minY = Math.Min(minY, p.y);
                    maxX = Math.Max(maxX, p.x);
                    maxY = Math.Max(maxY, p.y);
                }
                s.center = new Vector2((minX + maxX) / 2f, (minY + maxY) / 2f);
                s.Bounds = Rect.MinMaxRect(minX - Tolerance, minY - Tolerance, maxX + Tolerance, maxY + Tolerance);
                return s;
            }

            public bool Contains(Vector2 p)
            {
                if (isCircle)
                {
                    float r = radius + Tolerance;
                    return (p - center).sqrMagnitude <= r * r;
                }
                for (int i = 0; i < points.Length; i++)
                {
                    Vector2 v = points[i];
                    Vector2 edge = points[(i + 1) % points.Length] - v;
                    float len = edge.magnitude;
                    float cross = edge.x * (p.y - v.y) - edge.y * (p.x - v.x);
                    if (cross < -Tolerance * len)
                    {
                        return false;
                    }
                }
                return true;
            }

            public bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
            {
                distance = 0f;
                normal = -dir;
                if (isCircle)
                {
                    Vector2 m = origin - center;
                    float b = Vector2.Dot(m, dir);
                    float c = m.sqrMagnitude - radius * radius;
                    float disc = b * b - c;
                    if (disc < 0f)
                    {
                        return false;
                    }
                    float t = -b - (float)Math.Sqrt(disc);
                    if (t < 0f || t > maxDistance)
                    {
                        return false;
                    }
                    distance = t;
                    Vector2 hit = origin + dir * t;
                    normal = radius > 0f ? (hit - center) / radius : -dir;
                    return true;
                }
                float enter = float.NegativeInfinity;
                float exit = maxDistance;
                Vector2 enterNormal = -dir;
                for (int i = 0; i < points.Length; i++)
                {
                    Vector2 v = points[i];
                    Vector2 edge = points[(i + 1) % points.Length] - v;
                    Vector2 n = new Vector2(edge.y, -edge.x).normalized;
                    float numerator = Vector2.Dot(n, v - origin);
                    float denominator = Vector2.Dot(n, dir);
                    if (Math.Abs(denominator) < 1e-12f)
                    {
                        if (numerator < 0f)
                        {
                            return false;
                        }
                        continue;
                    }
                    float t = numerator / denominator;
                    if (denominator < 0f)
                    {
                        if (t > enter)
                        {
                            enter = t;
                            enterNormal = n;
                        }
                    }
                    else if (t < exit)
                    {
                        exit = t;
                    }
                    if (enter > exit)
                    {
                        return false;
                    }
                }
                if (enter < 0f)
                {
                    return false;
                }
                distance = enter;
                normal = enterNormal;
                return true;
            }

            public static bool Overlap(Shape a, Shape b)
            {
                if (a.isCircle && b.isCircle)
                {
                    float r = a.radius + b.radius + Tolerance;
                    return (a.center - b.center).sqrMagnitude <= r * r;
                }
                if (a.isCircle)
                {
                    return PolygonCircle(b, a);
                }
                if (b.isCircle)
                {
                    return PolygonCircle(a, b);
                }
                return !HasSeparatingAxis(a, b) && !HasSeparatingAxis(b, a);
            }

            private static bool PolygonCircle(Shape polygon, Shape circle)
            {
                if (polygon.Contains(circle.center))
                {
                    return true;
                }
                float r = circle.radius + Tolerance;
                Vector2[] pts = polygon.points;
                for (int i = 0; i < pts.Length; i++)
                {
                    Vector2 v = pts[i];
                    Vector2 edge = pts[(i + 1) % pts.Length] - v;
                    float lengthSquared = edge.sqrMagnitude;
                    float t = lengthSquared > 0f ? Mathf.Clamp01(Vector2.Dot(circle.center - v, edge) / lengthSquared) : 0f;
                    Vector2 closest = v + edge * t;
                    if ((circle.center - closest).sqrMagnitude <= r * r)
                    {
                        return true;
                    }
                }
                return false;
            }

            private static bool HasSeparatingAxis(Shape a, Shape b)
            {
                Vector2[] pa = a.points;
                Vector2[] pb = b.points;
                for (int i = 0; i < pa.Length; i++)
                {
                    Vector2 edge = pa[(i + 1) % pa.Length] - pa[i];
                    Vector2 axis = new Vector2(edge.y, -edge.x).normalized;
                    float minA = float.PositiveInfinity, maxA = float.NegativeInfinity;
                    foreach (Vector2 p in pa)
                    {
                        float d = Vector2.Dot(axis, p);
                        minA = Math.Min(minA, d);
                        maxA = Math.Max(maxA, d);
                    }
                    float minB = float.PositiveInfinity, maxB = float.NegativeInfinity;
                    foreach (Vector2 p in pb)
                    {
                        float d = Vector2.Dot(axis, p);
                        minB = Math.Min(minB, d);
                        maxB = Math.Max(maxB, d);
                    }
                    if (maxA < minB - Tolerance || maxB < minA - Tolerance)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
