// Stand-in for the Unity engine's built-in components, kept as data (no rendering, no audio output).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a new Shader for any name in this stub; Unity returns null when no shader has that
        /// name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first enabled camera of the scene.</summary>
        public static Camera main { get { return Engine.MainCamera(); } }

        float PixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

        /// <summary>
        /// Works as an unrotated orthographic camera: the camera's rotation is not read here,
        /// unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>World-space bounds: min and max corners.</summary>
        internal virtual void Bounds(out Vector2 min, out Vector2 max) { min = max = transform.position; }

        internal virtual bool Overlaps(Collider2D other)
        {
            Vector2 a0, a1, b0, b1;
            Bounds(out a0, out a1);
            other.Bounds(out b0, out b1);
            return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y;
        }

        internal bool Contains(Vector2 p)
        {
            Vector2 a0, a1;
            Bounds(out a0, out a1);
            return p.x >= a0.x && p.x <= a1.x && p.y >= a0.y && p.y <= a1.y;
        }

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>
        /// An axis-aligned box in this stub: the object's rotation does not turn it, unlike Unity's
        /// box collider.
        /// </summary>
        internal override void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.TransformPoint(offset);
            float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
            min = new Vector2(c.x - hx, c.y - hy);
            max = new Vector2(c.x + hx, c.y + hy);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal Vector2 WorldPoint(int i) { return transform.TransformPoint(points[i]); }

        internal override void Bounds(out Vector2 min, out Vector2 max)
        {
            min = max = WorldPoint(0);
            for (int i = 1; i < points.Length; i++)
            {
                Vector2 p = WorldPoint(i);
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        /// <summary>An edge touches a box when one of its segments crosses the box.</summary>
        internal override bool Overlaps(Collider2D other)
        {
            if (!base.Overlaps(other)) return false;
            // Two edges count as touching whenever their bounds overlap; Unity tests the segments
            // themselves.
            if (other is EdgeCollider2D) return true;
            Vector2 b0, b1;
            other.Bounds(out b0, out b1);
            for (int i = 0; i + 1 < points.Length; i++)
                if (SegmentHitsBox(WorldPoint(i), WorldPoint(i + 1), b0, b1)) return true;
            return false;
        }

        static bool SegmentHitsBox(Vector2 p, Vector2 q, Vector2 min, Vector2 max)
        {
            float t0 = 0, t1 = 1;
            float[] d = { q.x - p.x, q.y - p.y };
            float[] s = { p.x, p.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int k = 0; k < 2; k++)
            {
                if (Math.Abs(d[k]) < 1e-9f)
                {
                    if (s[k] < lo[k] || s[k] > hi[k]) return false;
                    continue;
                }
                float a = (lo[k] - s[k]) / d[k], b = (hi[k] - s[k]) / d[k];
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
                if (t0 > t1) return false;
            }
            return true;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        internal Vector2 velocity;
        internal EdgeCollider2D edge;
        internal int segment;
        internal float speed;
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A clip as the Animator stand-in plays it: a length and its events.</summary>
    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in field: the clip that Unity keeps in the controller asset.</summary>
        public AnimationClip clip;
        public string state;
        internal float played = -1;

        /// <summary>
        /// The layer is ignored and any state name plays the single clip field; Unity plays the
        /// clip of the named state.
        /// </summary>
        public void Play(string stateName, int layer) { state = stateName; played = 0; }

        internal void Advance(float dt)
        {
            if (played < 0) played = 0;
            if (clip == null) return;
            float from = played;
            played += dt;
            foreach (AnimationEvent e in clip.events)
                if (e.time >= from && e.time < played) Engine.SendMessage(gameObject, e.functionName);
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>Stand-in field: how long the effect plays once its object is active.</summary>
        public float duration = 0.5f;
        internal float startedAt = -1;

        internal override void Activated() { startedAt = Engine.Now; }
        public void Play() { startedAt = Engine.Now; }
        public void Stop() { startedAt = -1; }
        public bool isPlaying { get { return startedAt >= 0 && Engine.Now - startedAt < duration && gameObject.activeInHierarchy; } }
        /// <summary>
        /// IsAlive ends with the duration field, and Stop ends it at once; in Unity, IsAlive stays
        /// true while emitted particles still live, even after Stop.
        /// </summary>
        public bool IsAlive() { return isPlaying; }
    }

    public class AudioClip : Object
    {
        public int samples, channels, frequency;
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float startedAt = -1;
        public void Play() { startedAt = Engine.Now; }
        public void Stop() { startedAt = -1; }
        public bool isPlaying { get { return startedAt >= 0 && clip != null && Engine.Now - startedAt < clip.length; } }
    }
}
