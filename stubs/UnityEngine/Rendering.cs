// Stand-in for the Unity engine: renderers, sprites, camera, animator, particles, audio and animation
// curves. Nothing is drawn or played; the components keep their values, as the project calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's size times the lossy scale (as rotated), around the position.</summary>
        public override Bounds bounds
        {
            // Centred on the position; Unity offsets sprite bounds by the sprite's pivot, so a
            // sprite with an off-centre pivot gets shifted bounds there.
            get
            {
                var t = transform;
                if (sprite == null) return new Bounds(t.position, Vector3.zero);
                var s = t.lossyScale;
                var half = new Vector3(sprite.m_Size.x * s.x, sprite.m_Size.y * s.y, 0f) * 0.5f;
                var q = t.rotation;
                Vector3 ax = q * new Vector3(half.x, 0f, 0f), ay = q * new Vector3(0f, half.y, 0f);
                var extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x), Math.Abs(ax.y) + Math.Abs(ay.y), Math.Abs(ax.z) + Math.Abs(ay.z));
                return new Bounds(t.position, extents * 2f);
            }
        }
    }

    /// <summary>A name and a size in world units, no pixels; made with Engine.CreateSprite.</summary>
    public sealed class Sprite : Object
    {
        internal Vector2 m_Size;

        internal Sprite(string name, Vector2 size)
        {
            this.name = name;
            m_Size = size;
        }

        public Bounds bounds => new Bounds(Vector3.zero, m_Size);
    }

    /// <summary>Orthographic mapping between screen pixels (Screen.width x Screen.height) and the world.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Core.Hierarchy(false))
                    if (go.CompareTag("MainCamera"))
                        foreach (var c in go.GetComponents<Camera>())
                            if (c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// Always maps orthographically, whatever orthographic holds; Unity projects through the
        /// perspective frustum when orthographic is false.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var t = transform;
            float h = orthographicSize, w = h * aspect;
            return t.position + t.right * ((position.x - 0.5f) * 2f * w) + t.up * ((position.y - 0.5f) * 2f * h) + t.forward * position.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var t = transform;
            var d = position - t.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(Vector3.Dot(d, t.right) / (2f * w) + 0.5f, Vector3.Dot(d, t.up) / (2f * h) + 0.5f, Vector3.Dot(d, t.forward));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    /// <summary>Keeps the parameters it is given; GetBool/GetInteger/GetFloat and LastTrigger read them back.</summary>
    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        /// <summary>Stand-in only: the name of the last trigger set.</summary>
        public string LastTrigger { get; private set; }

        /// <summary>
        /// The trigger stays true until ResetTrigger; in Unity a transition that uses a trigger
        /// also clears it.
        /// </summary>
        public void SetTrigger(string name) { m_Parameters[name] = true; LastTrigger = name; }
        public void ResetTrigger(string name) => m_Parameters[name] = false;
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        /// <summary>
        /// A name never set gives false, 0 or 0f here with no message; Unity logs a warning that
        /// the parameter does not exist.
        /// </summary>
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    /// <summary>Alive from Play (on activation when main.playOnAwake) until main.duration has passed,
    /// unless it loops.</summary>
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_Loop, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public MainModule main => new MainModule(this);
        public bool isPlaying => m_Playing && (m_Loop || Time.time - m_StartTime < m_Duration);

        public void Play(bool withChildren = true)
        {
            m_Playing = true;
            m_StartTime = Time.time;
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                    if (ps != this) ps.Play(false);
        }

        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                    if (ps != this) ps.Stop(false);
        }

        public bool IsAlive(bool withChildren = true)
        {
            if (isPlaying) return true;
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                    if (ps != this && ps.isPlaying) return true;
            return false;
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
        }
    }

    /// <summary>Plays nothing.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioClip : Object
    {
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluate interpolates linearly between the keys and holds the end values outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (var k in keys) AddKey(k);
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
                if (time <= m_Keys[i].time)
                {
                    Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return m_Keys[m_Keys.Count - 1].value;
        }
    }
}
