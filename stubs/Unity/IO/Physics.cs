// Stand-in for Unity's physics (UnityEngine.Physics/Physics2D, Rigidbody2D, box colliders, collision and
// trigger messages): a plain 2D box physics run on Engine.PhysicsStep.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>The 3D gravity; as in Unity it does not move 2D bodies.</summary>
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        // Pairs touching in the last step, for Enter/Stay/Exit: key = ordered instance ids + kind.
        static Dictionary<(int, int, int), (Component a, Component b)> pairs = new Dictionary<(int, int, int), (Component, Component)>();
        static bool hooked;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.PhysicsStep += Step;
            Engine.ResetHooks += () => { pairs.Clear(); gravity = new Vector2(0, -9.81f); Physics.Reset(); };
        }

        internal struct Box
        {
            public float x0, y0, x1, y1;
            public Box(Vector3 pos, Vector2 center, Vector2 size, Vector3 scale)
            {
                float cx = pos.x + center.x * scale.x, cy = pos.y + center.y * scale.y;
                float hw = Math.Abs(size.x * scale.x) / 2, hh = Math.Abs(size.y * scale.y) / 2;
                x0 = cx - hw; x1 = cx + hw; y0 = cy - hh; y1 = cy + hh;
            }
            public float OverlapX(Box o) { return Math.Min(x1, o.x1) - Math.Max(x0, o.x0); }
            public float OverlapY(Box o) { return Math.Min(y1, o.y1) - Math.Max(y0, o.y0); }
            public bool Overlaps(Box o) { return OverlapX(o) > 0 && OverlapY(o) > 0; }
            public float Eps(Box o) { return 1e-3f * Math.Min(Math.Min(x1 - x0, y1 - y0), Math.Min(o.x1 - o.x0, o.y1 - o.y0)); }
        }

        /// <summary>
        /// A Collider2D that is not a BoxCollider2D counts as a zero-size box, so it never touches
        /// anything, whereas Unity collides each collider shape by its own outline.
        /// </summary>
        internal static Box BoxOf(Collider2D c) { var b = c as BoxCollider2D; return new Box(c.transform.position, c.offset, b != null ? b.size : Vector2.zero, c.transform.lossyScale); }
        static Box BoxOf(Collider c) { var b = c as BoxCollider; return new Box(c.transform.position, b != null ? (Vector2)b.center : Vector2.zero, b != null ? (Vector2)b.size : Vector2.zero, c.transform.lossyScale); }

        static void Step()
        {
            float dt = Time.deltaTime;
            if (dt <= 0) return;
            // Colliders of a body that is not simulated take no part.
            var cols = Engine.AllActive<Collider2D>().Select(c => (c: c, body: c.attachedRigidbody)).Where(c => c.body == null || c.body.simulated).ToList();
            // A 3D collider here has a body only through a Rigidbody2D in its parents, and meets
            // only other 3D colliders, as x/y boxes. It raises only OnTrigger messages. Unity
            // gives 3D colliders their own physics with 3D Rigidbody and OnCollision messages.
            var cols3 = Engine.AllActive<Collider>().Select(c => (c: c, body: c.GetComponentInParent<Rigidbody2D>())).Where(c => c.body == null || c.body.simulated).ToList();
            var bodies = Engine.AllActive<Rigidbody2D>().Where(b => b.simulated).ToList();
            var now = new Dictionary<(int, int, int), (Component a, Component b)>();

            foreach (Rigidbody2D body in bodies)
            {
                var own = cols.Where(c => c.body == body && !c.c.isTrigger).Select(c => c.c).ToList();
                var others = cols.Where(c => c.body != body && !c.c.isTrigger).Select(c => c.c).ToList();
                if (!body.isKinematic) body.velocity += gravity * body.gravityScale * dt;
                Move(body, own, others, body.velocity.x * dt, 0);
                Move(body, own, others, 0, body.velocity.y * dt);
            }
            // Contacts of non-trigger boxes (touching counts), and triggers: any collider overlapping a
            // trigger, as long as one side has a body.
            var boxes = cols.Select(c => BoxOf(c.c)).ToList();
            for (int i = 0; i < cols.Count; i++)
                if (cols[i].body != null)
                    for (int j = 0; j < cols.Count; j++)
                    {
                        if (cols[j].body == cols[i].body) continue;
                        Box a = boxes[i], b = boxes[j];
                        float ox = a.OverlapX(b), oy = a.OverlapY(b), tol = 10 * a.Eps(b);
                        if (cols[i].c.isTrigger || cols[j].c.isTrigger) { if (a.Overlaps(b)) Add(now, cols[i].c, cols[j].c, 0); }
                        else if ((ox > tol && oy >= -tol) || (oy > tol && ox >= -tol)) Add(now, cols[i].c, cols[j].c, 1);
                    }
            var boxes3 = cols3.Select(c => BoxOf(c.c)).ToList();
            for (int i = 0; i < cols3.Count; i++)
                if (cols3[i].body != null)
                    for (int j = 0; j < cols3.Count; j++)
                        if (cols3[j].body != cols3[i].body && (cols3[i].c.isTrigger || cols3[j].c.isTrigger) && boxes3[i].Overlaps(boxes3[j]))
                            Add(now, cols3[i].c, cols3[j].c, 2);

            var before = pairs;
            pairs = now;
            foreach (var p in now) Dispatch(p.Key.Item3, before.ContainsKey(p.Key) ? "Stay" : "Enter", p.Value.a, p.Value.b);
            foreach (var p in before) if (!now.ContainsKey(p.Key)) Dispatch(p.Key.Item3, "Exit", p.Value.a, p.Value.b);
        }

        static void Add(Dictionary<(int, int, int), (Component, Component)> set, Component c, Component o, int kind)
        {
            int i = c.GetInstanceID(), j = o.GetInstanceID();
            set[(Math.Min(i, j), Math.Max(i, j), kind)] = i < j ? (c, o) : (o, c);
        }

        // Moves the body along one axis, then pushes it out of the boxes it entered and stops it on that axis.
        static void Move(Rigidbody2D body, List<Collider2D> own, List<Collider2D> others, float dx, float dy)
        {
            // There is no mass, friction or bounce here. A dynamic body that enters a solid box is
            // set back to its edge and loses its speed on that axis, and the other side is never
            // pushed, even when it is also dynamic.
            Transform t = body.transform;
            t.position = t.position + new Vector3(dx, dy, 0);
            if (body.isKinematic || (dx == 0 && dy == 0)) return;
            foreach (Collider2D c in own)
                foreach (Collider2D o in others)
                {
                    Box a = BoxOf(c), b = BoxOf(o);
                    float eps = a.Eps(b);
                    if (a.OverlapX(b) <= eps || a.OverlapY(b) <= eps) continue;
                    Vector2 v = body.velocity;
                    if (dx != 0) { t.position = t.position + new Vector3(dx > 0 ? b.x0 - a.x1 : b.x1 - a.x0, 0, 0); body.velocity = new Vector2(0, v.y); }
                    else { t.position = t.position + new Vector3(0, dy > 0 ? b.y0 - a.y1 : b.y1 - a.y0, 0); body.velocity = new Vector2(v.x, 0); }
                }
        }

        // Sends the message, as Unity does, to the collider's GameObject and its body's GameObject, on both sides.
        static void Dispatch(int kind, string phase, Component a, Component b)
        {
            Send(kind, phase, a, b);
            Send(kind, phase, b, a);
        }

        static void Send(int kind, string phase, Component self, Component other)
        {
            if (self == null || (other == null && phase != "Exit")) return;
            object arg = other;
            string msg = kind == 2 ? "OnTrigger" + phase : kind == 0 ? "OnTrigger" + phase + "2D" : "OnCollision" + phase + "2D";
            if (kind == 1) arg = new Collision2D((Collider2D)other, (Collider2D)self);
            Component body = self.GetComponentInParent<Rigidbody2D>();
            self.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Rigidbody2D : Component
    {
        static Rigidbody2D() { Physics2D.Hook(); }
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
        public bool simulated = true;
    }

    public class Collider2D : Behaviour
    {
        static Collider2D() { Physics2D.Hook(); }
        public Vector2 offset;
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    /// <summary>A 3D collider: the stand-in tests it as a box in x/y against other 3D colliders.</summary>
    public class Collider : Behaviour
    {
        static Collider() { Physics2D.Hook(); }
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
        public ContactPoint2D[] contacts { get; private set; }

        internal Collision2D(Collider2D other, Collider2D self)
        {
            collider = other;
            otherCollider = self;
            if (other == null) { contacts = new ContactPoint2D[0]; return; }
            // One contact: the normal points from the other box to this one, along the axis they meet on.
            Physics2D.Box a = Physics2D.BoxOf(self), b = Physics2D.BoxOf(other);
            bool vertical = a.OverlapY(b) < a.OverlapX(b);
            float ax = (a.x0 + a.x1) / 2, ay = (a.y0 + a.y1) / 2, bx = (b.x0 + b.x1) / 2, by = (b.y0 + b.y1) / 2;
            // Exactly one contact is made, at the middle of this box's meeting side. Unity can
            // report several points along a contact.
            contacts = new[] { new ContactPoint2D {
                normal = vertical ? new Vector2(0, ay >= by ? 1 : -1) : new Vector2(ax >= bx ? 1 : -1, 0),
                point = vertical ? new Vector2(ax, ay >= by ? a.y0 : a.y1) : new Vector2(ax >= bx ? a.x0 : a.x1, ay) } };
        }
    }
}
