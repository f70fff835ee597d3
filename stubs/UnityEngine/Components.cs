// Stand-in for the Unity engine (UnityEngine): renderers, camera, animator, particles, audio,
// textures, sprites, shaders and materials. They keep their state for a run to read; nothing is
// drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        // The drawn shape's box in local space (the mesh bounds).
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Material material { get; set; }
        public Material sharedMaterial { get => material; set => material = value; }

        public Bounds bounds => WorldBox.Of(transform, localBounds.center, localBounds.size);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool loop { get; set; }

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, _positions, Mathf.Min(positions.Length, _positions.Length));
        }
    }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled)
                        return c;
                }
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        // Parameters are runtime state: a copy starts with none, as in Unity.
        [System.NonSerialized] private Dictionary<string, bool> _bools;
        [System.NonSerialized] private Dictionary<string, float> _floats;
        [System.NonSerialized] private Dictionary<string, int> _ints;
        [System.NonSerialized] private Dictionary<string, bool> _triggers;

        public float speed { get; set; } = 1f;

        private Dictionary<string, bool> Bools => _bools ??= new Dictionary<string, bool>();
        private Dictionary<string, float> Floats => _floats ??= new Dictionary<string, float>();
        private Dictionary<string, int> Ints => _ints ??= new Dictionary<string, int>();
        private Dictionary<string, bool> Triggers => _triggers ??= new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => Bools[name] = value;
        public bool GetBool(string name) => Bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => Floats[name] = value;
        public float GetFloat(string name) => Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => Ints[name] = value;
        public int GetInteger(string name) => Ints.TryGetValue(name, out int v) ? v : 0;

        // A trigger stays set until reset (no state machine consumes it here).
        public void SetTrigger(string name) => Triggers[name] = true;
        public void ResetTrigger(string name) => Triggers[name] = false;
        public bool GetTrigger(string name) => Triggers.TryGetValue(name, out bool v) && v;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        // As Unity's default withChildren = true: also the ParticleSystems below this one.
        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                p.isPlaying = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                p.isPlaying = false;
        }
    }

    public class AudioClip : Object
    {
        // For the host to make blank clips.
        public AudioClip(string name)
        {
            this.name = name;
        }

        public float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        // For the host to make placeholder sprites.
        public Sprite()
        {
        }

        public Sprite(Texture2D texture)
        {
            this.texture = texture;
        }

        public Texture2D texture { get; set; }
    }

    public class Shader : Object
    {
        private Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name) => new Shader(name);
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        // A copy with the source's shader and properties.
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        // Ints and floats share one store, as in Unity.
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInt(string name, int value) => _floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out Color v) ? v : default(Color);
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }
}
