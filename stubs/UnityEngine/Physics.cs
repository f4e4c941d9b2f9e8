// The game engine's stand-in: plain physics. Bodies move by their velocity and fall with gravity;
// colliders are boxes; contacts are found after each fixed step and told to the scripts. Nothing
// pushes anything back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotation = 112,
        FreezePosition = 14,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// MovePosition sets the transform at once in this stub, while Unity moves the body to the
        /// position during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>Pushes the body away from the point, harder the nearer it is, nothing beyond the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (distance > explosionRadius) return;
            Vector3 direction = distance > 1e-4f ? away / distance : Vector3.up;
            // This stub applies the explosion as an impulse, while Unity's three-argument
            // AddExplosionForce applies it with ForceMode.Force, a push scaled by the fixed step.
            AddForce(direction * explosionForce * (1f - distance / explosionRadius), ForceMode.Impulse);
        }

        internal void Move(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity.y += Physics.gravity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            transform.position += velocity * dt;
        }
    }

    /// <summary>A box, axis-aligned in the world around its turned extents.</summary>
    public class Collider : Component
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
        public bool enabled = true;
        internal readonly int id = ++lastId;
        private static int lastId;

        internal bool Live { get { return enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy; } }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Quaternion r = transform.rotation;
            Vector3 c = transform.position + r * center, h = size * 0.5f;
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class LayerMask
    {
        /// <summary>The project's layer names, by layer number; the start names them.</summary>
        public static readonly string[] names = new string[32];

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        internal const float gravity = -9.81f;

        internal class Contact
        {
            internal Collider a, b;
            internal bool trigger;
        }

        internal static readonly Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        /// <summary>The enabled colliders on the masked layers that reach within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Component c in World.components.ToArray())
            {
                Collider col = c as Collider;
                if (col == null || !col.Live || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 min, max;
                col.Bounds(out min, out max);
                Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((nearest - position).sqrMagnitude <= radius * radius) found.Add(col);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Moves the bodies, then tells the scripts of both objects of each pair that began or
        /// stopped overlapping: triggers enter and exit, solid pairs enter with a contact.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider> live = new List<Collider>();
            foreach (Component c in World.components.ToArray())
            {
                if (c is Rigidbody rb && !rb.destroyed && rb.gameObject.inScene && rb.gameObject.activeInHierarchy) rb.Move(dt);
                if (c is Collider col && col.Live) live.Add(col);
            }
            int n = live.Count;
            Rigidbody[] bodies = new Rigidbody[n];
            Vector3[] mins = new Vector3[n], maxs = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = live[i].attachedRigidbody;
                live[i].Bounds(out mins[i], out maxs[i]);
            }
            HashSet<long> now = new HashSet<long>();
            List<Contact> began = new List<Contact>();
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (i == j || (bodies[j] != null && j < i) || bodies[i] == bodies[j]) continue;
                    // Overlap is tested on the world axis-aligned boxes around the turned
                    // colliders, so turned boxes touch sooner than in Unity, which tests the boxes
                    // themselves.
                    if (!(mins[i].x < maxs[j].x && mins[j].x < maxs[i].x && mins[i].y < maxs[j].y && mins[j].y < maxs[i].y && mins[i].z < maxs[j].z && mins[j].z < maxs[i].z)) continue;
                    Collider a = live[i], b = live[j];
                    long key = a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
                    now.Add(key);
                    if (contacts.ContainsKey(key)) continue;
                    Contact contact = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                    contacts[key] = contact;
                    began.Add(contact);
                }
            }
            List<KeyValuePair<long, Contact>> ended = contacts.Where(pair => !now.Contains(pair.Key)).ToList();
            foreach (KeyValuePair<long, Contact> pair in ended) contacts.Remove(pair.Key);
            foreach (Contact c in began)
            {
                if (c.trigger)
                {
                    Tell(c.a, "OnTriggerEnter", c.b);
                    Tell(c.b, "OnTriggerEnter", c.a);
                }
                else
                {
                    // Solid pairs are told here even when both bodies are kinematic; Unity sends
                    // no collision messages between two kinematic bodies.
                    Tell(c.a, "OnCollisionEnter", Hit(c.a, c.b));
                    Tell(c.b, "OnCollisionEnter", Hit(c.b, c.a));
                }
            }
            // Only trigger pairs are told that they ended, and no pair is told that it stays;
            // Unity also sends OnCollisionExit and the Stay messages.
            foreach (Contact c in ended.Select(pair => pair.Value))
            {
                if (!c.trigger) continue;
                Tell(c.a, "OnTriggerExit", c.b);
                Tell(c.b, "OnTriggerExit", c.a);
            }
        }

        private static void Tell(Collider to, string message, object about)
        {
            if (to.destroyed || !to.gameObject.inScene) return;
            foreach (Component c in to.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) World.Send(mb, message, about);
            }
        }

        /// <summary>
        /// The contact as self sees it: a point in the middle of the overlap, and a normal along
        /// the axis where the boxes overlap least, pointing from other toward self.
        /// </summary>
        private static Collision Hit(Collider self, Collider other)
        {
            Vector3 sMin, sMax, oMin, oMax;
            self.Bounds(out sMin, out sMax);
            other.Bounds(out oMin, out oMax);
            Vector3 lo = new Vector3(Math.Max(sMin.x, oMin.x), Math.Max(sMin.y, oMin.y), Math.Max(sMin.z, oMin.z));
            Vector3 hi = new Vector3(Math.Min(sMax.x, oMax.x), Math.Min(sMax.y, oMax.y), Math.Min(sMax.z, oMax.z));
            Vector3 depth = hi - lo, towardSelf = (sMin + sMax) * 0.5f - (oMin + oMax) * 0.5f;
            Vector3 normal;
            if (depth.x <= depth.y && depth.x <= depth.z) normal = new Vector3(Mathf.Sign(towardSelf.x), 0, 0);
            else if (depth.z <= depth.y) normal = new Vector3(0, 0, Mathf.Sign(towardSelf.z));
            else normal = new Vector3(0, Mathf.Sign(towardSelf.y), 0);
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f, normal = normal } } };
        }
    }
}
