// Stand-in for the Unity engine (UnityEngine): renderers, camera, animator, particles, audio,
// textures, sprites, shaders and materials. They keep their state for a run to read; nothing is
// drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // The drawn shape's box: a unit cube in local space (the mesh bounds).
        public Bounds bounds => WorldBox.Of(transform, Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, _positions, Mathf.Min(positions.Length, _positions.Length));
        }
    }

    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        // Parameters are runtime state: a copy starts with none, as in Unity.
        [System.NonSerialized] private Dictionary<string, bool> _bools;
        [System.NonSerialized] private Dictionary<string, float> _floats;
        [System.NonSerialized] private Dictionary<string, bool> _triggers;

        public float speed { get; set; } = 1f;

        private Dictionary<string, bool> Bools => _bools ??= new Dictionary<string, bool>();
        private Dictionary<string, float> Floats => _floats ??= new Dictionary<string, float>();
        private Dictionary<string, bool> Triggers => _triggers ??= new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => Bools[name] = value;
        public bool GetBool(string name) => Bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => Floats[name] = value;

        // A trigger stays set (no state machine consumes it here).
        public void SetTrigger(string name) => Triggers[name] = true;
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
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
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

    // The host makes placeholder sprites.
    public class Sprite : Object
    {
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
        }

        // Ints and floats share one store, as in Unity.
        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInt(string name, int value) => _floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        NotEqual = 6,
        Always = 8
    }
}
