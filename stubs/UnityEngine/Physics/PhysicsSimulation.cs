// Stand-in for Unity's physics simulation step: moves rigidbodies, stops falling bodies on static ground, and sends the trigger and collision messages (with Collision and ContactPoint).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        Vector3 m_Point, m_Normal;

        internal ContactPoint(Vector3 point, Vector3 normal) { m_Point = point; m_Normal = normal; }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
    }

    // What one side of a touching pair learns about the other side.
    public class Collision
    {
        readonly Collider m_Collider;
        readonly Rigidbody m_Rigidbody;

        internal Collision(Collider other, Rigidbody otherBody, ContactPoint contact, Vector3 impulse)
        {
            m_Collider = other;
            m_Rigidbody = otherBody;
            contacts = new[] { contact };
            this.impulse = impulse;
        }

        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
        public ContactPoint[] contacts { get; }
        public Vector3 impulse { get; }
    }

    public static partial class Physics
    {
        // Unity's default contact offset: a gap this small still counts as touching.
        const float ContactOffset = 0.01f;
        // How far above its fall a body may be lifted, so it can walk up slopes and small steps.
        const float StepHeight = 0.3f;

        class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public PhysicsShape shape;
            public Bounds bounds;
            public void Refresh() { shape = collider.GetShape(); bounds = shape.bounds; }
        }

        class Contact
        {
            public Collider a, b;
            public bool trigger;
            public int step;
        }

        struct PendingMessage
        {
            public string name;
            public Collider self, other;
            public bool trigger;
        }

        static readonly Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();
        static int s_Step;

        static partial void StepBodies(float dt)
        {
            s_Step++;
            var entries = new List<Entry>();
            var bodies = new List<Rigidbody>();
            foreach (var go in EngineLoop.AllGameObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var comp in go.m_Components)
                {
                    if (comp is Rigidbody rb && rb) bodies.Add(rb);
                    else if (comp is Collider c && IsLive(c)) entries.Add(new Entry { collider = c, body = c.attachedRigidbody });
                }
            }
            var obstacles = new List<Entry>();
            foreach (var e in entries)
                if (!e.collider.isTrigger && (e.body == null || e.body.isKinematic)) { e.Refresh(); obstacles.Add(e); }

            foreach (var rb in bodies)
            {
                var before = rb.transform.position;
                rb.Integrate(dt, gravity);
                float drop = before.y - rb.transform.position.y;
                var own = new List<Collider>();
                foreach (var e in entries) if (e.body == rb && !e.collider.isTrigger) own.Add(e.collider);
                if (drop > 0f) StopOnGround(rb, drop, own, obstacles);
                StopAtWall(rb, before, drop, own, obstacles);
                rb.CheckSleep();
            }

            foreach (var e in entries) e.Refresh();
            var messages = FindContacts(entries);
            foreach (var m in messages) Deliver(m);
        }

        // A falling body that has just sunk into static ground is lifted back onto it and stops falling. What it still overlaps
        // lifted stands beside it, not under it (Unity's solver pushes it out sideways): it stops on the ground all the same.
        static void StopOnGround(Rigidbody rb, float drop, List<Collider> own, List<Entry> obstacles)
        {
            if (own.Count == 0 || !Blocked(own, obstacles)) return;
            var t = rb.transform;
            var sunk = t.position;
            float lo = 0f, hi = drop + StepHeight;
            t.position = sunk + Vector3.up * hi;
            if (Blocked(own, obstacles))
            {
                obstacles = obstacles.FindAll(o => !Blocked(own, new List<Entry> { o }));
                t.position = sunk;
                if (!Blocked(own, obstacles)) return;
            }
            for (int i = 0; i < 16; i++)
            {
                float mid = (lo + hi) * 0.5f;
                t.position = sunk + Vector3.up * mid;
                if (Blocked(own, obstacles)) lo = mid; else hi = mid;
            }
            // One that stood on the ground before the step (its height is within the last bracket) stays at that height.
            if (lo <= drop && drop <= hi) hi = drop;
            t.position = sunk + Vector3.up * hi;
            rb.StopFalling();
        }

        // A body that has moved into static colliders it could not step onto goes back along its sideways move to where it
        // touches them, as Unity's solver stops it at a wall; one blocked even without moving sideways stays where it is.
        static void StopAtWall(Rigidbody rb, Vector3 before, float drop, List<Collider> own, List<Entry> obstacles)
        {
            var t = rb.transform;
            var moved = t.position;
            var side = new Vector3(moved.x - before.x, 0f, moved.z - before.z);
            if (own.Count == 0 || side == Vector3.zero || !Blocked(own, obstacles)) return;
            t.position = moved - side;
            if (drop > 0f) StopOnGround(rb, drop, own, obstacles);
            if (Blocked(own, obstacles)) { t.position = moved; return; }
            var start = t.position;
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 16; i++)
            {
                float mid = (lo + hi) * 0.5f;
                t.position = start + side * mid;
                if (Blocked(own, obstacles)) hi = mid; else lo = mid;
            }
            t.position = start + side * lo;
        }

        static bool Blocked(List<Collider> own, List<Entry> obstacles)
        {
            foreach (var c in own)
            {
                var shape = c.GetShape();
                var b = shape.bounds;
                foreach (var o in obstacles)
                    if (PhysicsShape.BoundsTouch(b, o.bounds, 0f) && PhysicsShape.Overlaps(shape, o.shape, 0f)) return true;
            }
            return false;
        }

        static List<PendingMessage> FindContacts(List<Entry> entries)
        {
            var enters = new List<PendingMessage>();
            var stays = new List<PendingMessage>();
            for (int i = 0; i < entries.Count; i++)
            {
                var a = entries[i];
                if (a.body == null) continue;
                for (int j = 0; j < entries.Count; j++)
                {
                    var b = entries[j];
                    if (j == i || (b.body != null && j < i) || a.body == b.body) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && a.body.isKinematic && (b.body == null || b.body.isKinematic)) continue;
                    float skin = trigger ? 0f : ContactOffset;
                    if (!PhysicsShape.BoundsTouch(a.bounds, b.bounds, skin) || !PhysicsShape.Overlaps(a.shape, b.shape, skin)) continue;
                    int ia = a.collider.GetInstanceID(), ib = b.collider.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    var list = enters;
                    if (s_Contacts.TryGetValue(key, out var contact) && contact.trigger == trigger) list = stays;
                    else s_Contacts[key] = contact = new Contact { a = a.collider, b = b.collider, trigger = trigger };
                    contact.step = s_Step;
                    string name = (trigger ? "OnTrigger" : "OnCollision") + (list == enters ? "Enter" : "Stay");
                    list.Add(new PendingMessage { name = name, self = contact.a, other = contact.b, trigger = trigger });
                }
            }
            // A pair that stopped touching sends Exit; one whose collider was disabled, deactivated or destroyed is just forgotten.
            var messages = new List<PendingMessage>();
            foreach (var kv in new List<KeyValuePair<(int, int), Contact>>(s_Contacts))
            {
                var c = kv.Value;
                if (c.step == s_Step) continue;
                s_Contacts.Remove(kv.Key);
                if (IsLive(c.a) && IsLive(c.b))
                    messages.Add(new PendingMessage { name = c.trigger ? "OnTriggerExit" : "OnCollisionExit", self = c.a, other = c.b, trigger = c.trigger });
            }
            messages.AddRange(enters);
            messages.AddRange(stays);
            return messages;
        }

        static void Deliver(PendingMessage m)
        {
            if (!m.self || !m.other) return;
            if (m.trigger)
            {
                Send(m.self, m.name, m.other);
                Send(m.other, m.name, m.self);
                return;
            }
            Collider a = m.self, b = m.other;
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            PhysicsShape sa = a.GetShape(), sb = b.GetShape();
            var point = sb.ClosestPoint(sa.center);
            var normal = sa.center - point;
            if (normal.sqrMagnitude < 1e-10f) normal = sa.center - sb.center;
            normal = normal.sqrMagnitude < 1e-10f ? Vector3.up : normal.normalized;
            var impulse = Impulse(ra, rb, normal);
            Send(a, m.name, new Collision(b, rb, new ContactPoint(point, normal), impulse));
            Send(b, m.name, new Collision(a, ra, new ContactPoint(point, -normal), impulse));
        }

        // The push the pair exchanged: what the ground stop took away, or else the closing speed times the pair's mass.
        static Vector3 Impulse(Rigidbody ra, Rigidbody rb, Vector3 normal)
        {
            var stop = (ra != null ? ra.m_StepImpulse : Vector3.zero) + (rb != null ? rb.m_StepImpulse : Vector3.zero);
            if (stop != Vector3.zero) return stop;
            bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
            float mass = da && db ? ra.mass * rb.mass / (ra.mass + rb.mass) : da ? ra.mass : db ? rb.mass : 0f;
            var closing = (ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero);
            return normal * System.Math.Abs(Vector3.Dot(closing, normal)) * mass;
        }

        // As in Unity, the message goes to every MonoBehaviour (enabled or not) on the collider's object and on its rigidbody's object.
        static void Send(Collider self, string name, object arg)
        {
            var go = self.gameObject;
            var body = self.attachedRigidbody;
            SendTo(go, name, arg);
            if (body != null && body.gameObject != go) SendTo(body.gameObject, name, arg);
        }

        static void SendTo(GameObject go, string name, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var comp in go.m_Components.ToArray())
                if (comp is MonoBehaviour mb && mb && go.activeInHierarchy) EngineLoop.Message(mb, name, arg);
        }
    }
}
