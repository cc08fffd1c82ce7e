// Stand-in for UnityEngine's 2D colliders and Physics2D: world-space bounds overlap, trigger messages each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal Vector2 Center => transform.TransformPoint(offset);
        internal virtual Vector2 Half => Vector2.zero;
        internal virtual float Radius => -1f;
        internal virtual bool Contains(Vector2 p)
        {
            var c = Center; var h = Half;
            return Mathf.Abs(p.x - c.x) <= h.x && Mathf.Abs(p.y - c.y) <= h.y;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        /// <summary>
        /// The box's half-extents use only the scale, so the box stays axis-aligned whatever the
        /// rotation, unlike Unity, where a BoxCollider2D turns with its transform.
        /// </summary>
        internal override Vector2 Half { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2); } }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override bool Contains(Vector2 p) => (p - Center).sqrMagnitude <= Radius * Radius;
    }

    public static partial class Physics2D
    {
        static Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        static Collider2D[] Live() => Engine.FindObjects(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.enabled).ToArray();

        // The overlapping collider with the lowest z, as Unity documents.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) =>
            Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(point))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Radius >= 0 && b.Radius >= 0) { var r = a.Radius + b.Radius; return (a.Center - b.Center).sqrMagnitude < r * r; }
            if (a.Radius >= 0) (a, b) = (b, a);
            var c = a.Center; var h = a.Half;
            if (b.Radius < 0) { var d = b.Center - c; var hb = b.Half; return Mathf.Abs(d.x) < h.x + hb.x && Mathf.Abs(d.y) < h.y + hb.y; }
            var p = b.Center;
            var q = new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
            return (p - q).sqrMagnitude < b.Radius * b.Radius;
        }

        static void Tell(Collider2D self, Collider2D other, string msg)
        {
            if (self.destroyed || self.gameObject == null || self.gameObject.destroyed) return;
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed) Engine.Call(mb, msg, other, 1);
        }

        // One step a frame: Enter for new overlapping pairs (one a trigger), Stay for kept ones, Exit for ended ones.
        internal static void Step()
        {
            var cols = Live();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    var (a, b) = (cols[i], cols[j]);
                    // A pair counts here with no Rigidbody2D on either side, unlike Unity, which
                    // sends trigger messages only when at least one of the two colliders has a
                    // Rigidbody2D.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now[(a.id, b.id)] = (a, b);
                }
            foreach (var kv in now)
            {
                var msg = contacts.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(kv.Value.Item1, kv.Value.Item2, msg);
                Tell(kv.Value.Item2, kv.Value.Item1, msg);
            }
            foreach (var kv in contacts)
                if (!now.ContainsKey(kv.Key)) { Tell(kv.Value.Item1, kv.Value.Item2, "OnTriggerExit2D"); Tell(kv.Value.Item2, kv.Value.Item1, "OnTriggerExit2D"); }
            contacts = now;
        }

        internal static void Reset() => contacts.Clear();
    }
}
