// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// Plain-state components and assets: Camera, Renderer/SpriteRenderer, Sprite, Material, Shader, Light,
// AudioSource, AudioClip, Animator, Animation, ParticleSystem, TextAsset, Font, CanvasGroup. No rendering, no sound.

namespace UnityEngine
{
    /// <summary>Orthographic camera: screen and world points from position, orthographicSize and the screen aspect.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.AllObjects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        /// <summary>World point; z is the camera's z plus the given z (distance from the camera).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * u, c.y + (p.y - Screen.height / 2f) * u, c.z + p.z);
        }
        /// <summary>Screen point; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3((w.x - c.x) / u + Screen.width / 2f, (w.y - c.y) / u + Screen.height / 2f, w.z - c.z);
        }
    }

    /// <summary>Something drawn (nothing is drawn here).</summary>
    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A blank sprite: a name and a size (default 1 x 1 units, 100 pixels per unit).</summary>
    public class Sprite : Object
    {
        public Vector2 size = Vector2.one;
        public Bounds bounds => new Bounds(Vector3.zero, size);
    }

    public class Shader : Object
    {
        /// <summary>A shader of any name.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal Material() { }
        public Material(Shader shader) { name = shader?.name ?? ""; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Plays nothing; isPlaying lasts the clip's length, or until Stop when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        float playEnd = -1f;
        bool playing;
        public bool isPlaying => playing && (loop || Engine.time < playEnd);
        public void Play() { playing = true; playEnd = Engine.time + (clip != null ? clip.length : 0f); }
        public void Stop() { playing = false; }
    }

    /// <summary>Remembers the state last played.</summary>
    public class Animator : Behaviour
    {
        public string currentState;
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;
    }

    /// <summary>Remembers that it was played.</summary>
    public class Animation : Behaviour
    {
        public int playCount;
        public bool isPlaying => playCount > 0;
        public bool Play() { playCount++; return true; }
    }

    /// <summary>Plain particle settings; the module structs write through to the system.</summary>
    public class ParticleSystem : Component
    {
        public MinMaxGradient startColor = new MinMaxGradient(Color.white);
        public MinMaxCurve startSize = 1f, startSpeed = 5f;
        public bool loop = true;
        public float shapeRadius = 1f;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }
    }

    /// <summary>Text or bytes from a bundle.</summary>
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public TextAsset() { }
        public byte[] bytes => data;
    }

    public class Font : Object { }

    /// <summary>Alpha and raycast switches for a UI subtree (kept as plain state).</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
