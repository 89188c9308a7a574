// Stand-in for the Unity engine: 2D colliders, rigid bodies, raycasts, overlaps and trigger
// messages (and the 3D trigger colliders the camera-shake scripts use), plus tilemaps. Bodies
// fall and move by their velocity; there is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step advances 2D bodies by gravity and velocity, then compares collider boxes
    /// pairwise to send trigger enter and exit messages. The touching pairs from the last step are
    /// kept, to tell new contacts from ended ones.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public RigidbodyType2D bodyType;
        public RigidbodyConstraints2D constraints;

        public void AddForce(Vector2 force) => velocity += force / mass * Time.fixedDeltaTime;
    }

    // World boxes as (min, max) corners.
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract IEnumerable<(Vector2 min, Vector2 max)> Boxes();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override IEnumerable<(Vector2, Vector2)> Boxes()
        {
            // The box stays axis-aligned and unscaled, unlike Unity, whose box collider turns with
            // the transform's rotation and grows with its scale.
            Vector2 center = (Vector2)transform.position + offset;
            yield return (center - size / 2, center + size / 2);
        }
    }

    namespace Tilemaps
    {
        // Each occupied cell of the tilemap is a 1×1 box.
        public class TilemapCollider2D : Collider2D
        {
            internal override IEnumerable<(Vector2, Vector2)> Boxes()
            {
                Tilemap map = GetComponent<Tilemap>();
                Vector2 origin = (Vector2)transform.position + offset;
                foreach (Vector3Int cell in map.tiles.Keys)
                {
                    Vector2 min = origin + new Vector2(cell.x, cell.y);
                    yield return (min, min + new Vector2(1, 1));
                }
            }
        }

        public class TileBase : ScriptableObject
        {
        }

        // Cells of size 1 whose origin is the tilemap's position.
        public class Tilemap : Behaviour
        {
            internal Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

            public void SetTile(Vector3Int position, TileBase tile)
            {
                if (tile == null)
                    tiles.Remove(position);
                else
                    tiles[position] = tile;
            }

            public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase t) ? t : null;

            public Vector3Int WorldToCell(Vector3 world)
            {
                Vector3 local = world - transform.position;
                return new Vector3Int((int)Math.Floor(local.x), (int)Math.Floor(local.y), 0);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching2D = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider, Collider)> touching3D = new HashSet<(Collider, Collider)>();

        static List<T> Colliders<T>(int layerMask) where T : Behaviour =>
            Engine.SceneObjects().Where(go => (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<T>()).Where(c => c.enabled).ToList();

        // The nearest collider on the ray, with the point where the ray enters its box; a ray that
        // starts inside a box hits it at its origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            Vector2 dir = direction / direction.magnitude;
            foreach (Collider2D c in Colliders<Collider2D>(layerMask))
                foreach (var (min, max) in c.Boxes())
                {
                    float enter = 0, exit = distance;
                    if (Slab(origin.x, dir.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, dir.y, min.y, max.y, ref enter, ref exit) && enter < best.distance)
                        best = new RaycastHit2D { collider = c, distance = enter, point = origin + dir * enter };
                }
            return best.collider == null ? default : best;
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-9)
                return o > min && o < max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Colliders<Collider2D>(layerMask).Where(c => c.Boxes().Any(b =>
            {
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            })).ToArray();

        internal static void Clear()
        {
            touching2D.Clear();
            touching3D.Clear();
        }

        // Gravity and velocity for the bodies, then the trigger messages.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in Engine.SceneObjects().SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
            {
                if (body.bodyType == RigidbodyType2D.Static)
                    continue;
                if (body.bodyType == RigidbodyType2D.Dynamic)
                    body.velocity.y -= 9.81f * body.gravityScale * dt;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                    body.velocity.x = 0;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                    body.velocity.y = 0;
                body.transform.position += (Vector3)(body.velocity * dt);
            }

            // A trigger pair needs a trigger and a moving body, as in Unity.
            List<Collider2D> all = Colliders<Collider2D>(-1);
            var now2D = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool moving = (ra != null && ra.bodyType != RigidbodyType2D.Static) || (rb != null && rb.bodyType != RigidbodyType2D.Static);
                    if ((a.isTrigger || b.isTrigger) && moving && a.gameObject != b.gameObject && ra != rb
                        && a.Boxes().Any(x => b.Boxes().Any(y => Overlap(x.min, x.max, y.min, y.max))))
                        now2D.Add((a, b));
                }
            Send(touching2D, now2D, "OnTriggerEnter2D", "OnTriggerExit2D");

            List<Collider> all3D = Colliders<Collider>(-1);
            var now3D = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all3D.Count; i++)
                for (int j = i + 1; j < all3D.Count; j++)
                {
                    Collider a = all3D[i], b = all3D[j];
                    // 3D pairs need no rigid body here, unlike Unity, which sends trigger messages
                    // only when one of the two colliders has a rigid body.
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b))
                        now3D.Add((a, b));
                }
            Send(touching3D, now3D, "OnTriggerEnter", "OnTriggerExit");
        }

        static bool Overlap(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax) =>
            amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;

        static void Send<T>(HashSet<(T, T)> before, HashSet<(T, T)> now, string enter, string exit) where T : Component
        {
            foreach (var (a, b) in now.Where(p => !before.Contains(p)).ToList())
            {
                Message(a, enter, b);
                Message(b, enter, a);
            }
            foreach (var (a, b) in before.Where(p => !now.Contains(p)).ToList())
            {
                Message(a, exit, b);
                Message(b, exit, a);
            }
            before.Clear();
            before.UnionWith(now);
        }

        static void Message(Component to, string method, Component other)
        {
            if (to.destroyed || to.gameObject.destroyed || !to.gameObject.activeInHierarchy)
                return;
            // Disabled behaviours get no message in this stub, unlike Unity, which sends trigger
            // messages to disabled MonoBehaviours as well.
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (b.enabled && !b.destroyed && to.gameObject.activeInHierarchy)
                    Engine.Call(b, method, other);
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Collider o)
        {
            Vector3 d = (transform.position + center) - (o.transform.position + o.center);
            Vector3 s = (size + o.size) / 2;
            // Both boxes ignore rotation and scale, unlike Unity's box colliders.
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
        }
    }

    public class BoxCollider : Collider
    {
    }
}
