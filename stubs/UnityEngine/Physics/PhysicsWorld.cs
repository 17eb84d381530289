// Stand-in for Unity's 2D physics world: the live colliders and bodies, the fixed-step integration and the trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        /// <summary>Bumped whenever a body comes or goes, so colliders look their attachedRigidbody up anew.</summary>
        internal static int BodyVersion;

        private sealed class Contact
        {
            public Collider2D A, B;
            public Rigidbody2D BodyA, BodyB;
            public bool Trigger;
        }

        private enum Phase { Enter, Stay, Exit }

        private static Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();

        private static readonly string[] TriggerMessages = { "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D" };
        private static readonly string[] CollisionMessages = { "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D" };

        static PhysicsWorld()
        {
            PlayerLoop.AfterFixedUpdate.Add(Step);
            PlayerLoop.OnReset.Add(Reset);
        }

        private static void Reset()
        {
            foreach (Collider2D c in Colliders) c._worldIndex = -1;
            foreach (Rigidbody2D b in Bodies) b._worldIndex = -1;
            Colliders.Clear();
            Bodies.Clear();
            _contacts = new Dictionary<long, Contact>();
            BodyVersion++;
        }

        // ---- Registry -------------------------------------------------------------------------

        internal static void AddCollider(Collider2D c)
        {
            if (c._worldIndex >= 0) return;
            c._worldIndex = Colliders.Count;
            Colliders.Add(c);
        }

        internal static void RemoveCollider(Collider2D c)
        {
            int i = c._worldIndex;
            if (i < 0 || i >= Colliders.Count || !ReferenceEquals(Colliders[i], c)) return;
            Collider2D last = Colliders[Colliders.Count - 1];
            Colliders[i] = last;
            last._worldIndex = i;
            Colliders.RemoveAt(Colliders.Count - 1);
            c._worldIndex = -1;
        }

        internal static void AddBody(Rigidbody2D b)
        {
            BodyVersion++;
            if (b._worldIndex >= 0) return;
            b._worldIndex = Bodies.Count;
            Bodies.Add(b);
        }

        internal static void RemoveBody(Rigidbody2D b)
        {
            BodyVersion++;
            int i = b._worldIndex;
            if (i < 0 || i >= Bodies.Count || !ReferenceEquals(Bodies[i], b)) return;
            Rigidbody2D last = Bodies[Bodies.Count - 1];
            Bodies[i] = last;
            last._worldIndex = i;
            Bodies.RemoveAt(Bodies.Count - 1);
            b._worldIndex = -1;
        }

        /// <summary>
        /// The collider's world shape when it can be hit by a query: live, on a layer in the mask, a
        /// trigger only when queries hit triggers, its bounds meeting min-max, in a simulated body or none.
        /// </summary>
        internal static Shape2D Queryable(Collider2D c, int layerMask, Vector2 min, Vector2 max)
        {
            if (c._destroyed || !c._live || (layerMask & (1 << c._gameObject.layer)) == 0) return null;
            if (!Physics2D.queriesHitTriggers && c.isTrigger) return null;
            Shape2D s = c.WorldShape;
            if (!s.BoundsOverlap(min, max)) return null;
            Rigidbody2D b = c.CachedBody;
            return ReferenceEquals(b, null) || b.simulated ? s : null;
        }

        internal static float AutoMass(Rigidbody2D body)
        {
            float m = 0f;
            foreach (Collider2D c in Colliders)
                if (!c._destroyed && ReferenceEquals(c.attachedRigidbody, body)) m += c.density * c.WorldShape.Area;
            return Math.Max(m, 0.0001f);
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        internal static bool IsTouching(Collider2D a, Collider2D b)
        {
            if (Object.IsNull(a) || Object.IsNull(b) || !a._live || !b._live) return false;
            return _contacts.ContainsKey(Key(a, b));
        }

        // ---- The fixed step -------------------------------------------------------------------

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D b in Bodies.ToArray())
                if (!b._destroyed && b._live) b.Integrate(dt);
            UpdateContacts();
        }

        private static bool Moving(Rigidbody2D b) { return b != null && b.bodyType != RigidbodyType2D.Static; }

        private static void UpdateContacts()
        {
            // The colliders taking part, sorted along x for a sweep over their bounds.
            List<(Collider2D c, Shape2D s, Rigidbody2D b)> live = new List<(Collider2D, Shape2D, Rigidbody2D)>(Colliders.Count);
            foreach (Collider2D c in Colliders)
            {
                if (c._destroyed || !c._live) continue;
                Shape2D s = c.WorldShape;
                Rigidbody2D b = c.CachedBody;
                if (b != null && !b.simulated) continue;
                if (s.Count > 0) live.Add((c, s, b));
            }
            live.Sort((p, q) => p.s.Min.x != q.s.Min.x ? p.s.Min.x.CompareTo(q.s.Min.x) : p.c._worldIndex.CompareTo(q.c._worldIndex));

            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            List<(Contact, Phase)> events = new List<(Contact, Phase)>();
            for (int i = 0; i < live.Count; i++)
            {
                (Collider2D a, Shape2D sa, Rigidbody2D ba) = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    (Collider2D b, Shape2D sb, Rigidbody2D bb) = live[j];
                    if (sb.Min.x > sa.Max.x) break;
                    if (!Moving(ba) && !Moving(bb)) continue;
                    if (ba != null && ReferenceEquals(ba, bb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ba != null && ba.bodyType == RigidbodyType2D.Dynamic) && !(bb != null && bb.bodyType == RigidbodyType2D.Dynamic)) continue;
                    if (!Shape2D.Overlaps(sa, sb)) continue;
                    long key = Key(a, b);
                    Contact c = new Contact { A = a, B = b, BodyA = ba, BodyB = bb, Trigger = trigger };
                    now[key] = c;
                    Contact old;
                    if (_contacts.TryGetValue(key, out old))
                    {
                        if (old.Trigger == trigger) { events.Add((c, Phase.Stay)); continue; }
                        events.Add((old, Phase.Exit));
                    }
                    events.Add((c, Phase.Enter));
                }
            }
            foreach (KeyValuePair<long, Contact> kv in _contacts)
                if (!now.ContainsKey(kv.Key)) events.Add((kv.Value, Phase.Exit));
            _contacts = now;

            foreach ((Contact c, Phase phase) in events)
            {
                if (phase != Phase.Exit && (c.A._destroyed || c.B._destroyed || !c.A._live || !c.B._live)) continue;
                if (c.Trigger)
                {
                    Send(c.A, c.BodyA, TriggerMessages[(int)phase], c.B);
                    Send(c.B, c.BodyB, TriggerMessages[(int)phase], c.A);
                }
                else
                {
                    Send(c.A, c.BodyA, CollisionMessages[(int)phase], MakeCollision(c.A, c.BodyA, c.B, c.BodyB, phase));
                    Send(c.B, c.BodyB, CollisionMessages[(int)phase], MakeCollision(c.B, c.BodyB, c.A, c.BodyA, phase));
                }
            }
        }

        /// <summary>Sends to the collider's object and to its rigidbody's object when that is another one.</summary>
        private static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            GameObject g = self._gameObject;
            if (g != null && !g._destroyed && g.activeInHierarchy) Messages.Send(g, message, arg);
            if (body == null || body._destroyed) return;
            GameObject bg = body._gameObject;
            if (bg != null && !ReferenceEquals(bg, g) && !bg._destroyed && bg.activeInHierarchy) Messages.Send(bg, message, arg);
        }

        private static Vector2 VelocityOf(Rigidbody2D b) { return b == null || b._destroyed ? Vector2.zero : b.velocity; }

        private static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody, Phase phase)
        {
            Collision2D col = new Collision2D
            {
                m_Collider = other,
                m_OtherCollider = self,
                m_Rigidbody = otherBody,
                m_RelativeVelocity = VelocityOf(selfBody) - VelocityOf(otherBody),
                m_Contacts = new ContactPoint2D[0]
            };
            if (phase != Phase.Exit)
            {
                Vector2 point, normal;
                Shape2D.Contact(self.WorldShape, other.WorldShape, out point, out normal);
                // Only one contact point is reported here; Unity can report two for a pair of
                // shapes.
                col.m_Contacts = new[] { new ContactPoint2D(point, normal) };
            }
            return col;
        }
    }
}
