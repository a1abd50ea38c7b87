// Part of the stand-in for the Unity engine: rendering data holders (renderers, materials, textures,
// sprites, TextMesh, lights, particles, animators) and GUILayout. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name, unlike Unity, which returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        public Shader shader;
        [NonSerialized] Dictionary<string, Vector2> offsets = new();
        [NonSerialized] Dictionary<string, Color> colors = new();
        [NonSerialized] Dictionary<string, float> floats = new();
        [NonSerialized] Dictionary<string, Texture> textures = new();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            offsets = new(source.offsets); colors = new(source.colors);
            floats = new(source.floats); textures = new(source.textures);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public Color GetColor(string n) => colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetColor(string n, Color c) => colors[n] = c;
        public float GetFloat(string n) => floats.TryGetValue(n, out var f) ? f : 0f;
        public void SetFloat(string n, float f) => floats[n] = f;
        public Texture GetTexture(string n) => textures.TryGetValue(n, out var t) ? t : null;
        public void SetTexture(string n, Texture t) => textures[n] = t;
        public Vector2 GetTextureOffset(string n) => offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string n, Vector2 v) => offsets[n] = v;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material(Shader.Find("Standard")) };
        [NonSerialized] bool instanced;

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; instanced = false; }
        }
        // First use gives this renderer its own copies, as the engine does.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; instanced = true; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    // Plays on awake; emitted particles are only counted.
    public class ParticleSystem : Component
    {
        [NonSerialized] int emitted;
        public void Play() { }
        public void Emit(int count) { emitted += count; }
        /// <summary>
        /// Play does nothing and no particle ever dies, so this is the total passed to Emit, unlike
        /// Unity, where particleCount is the number of particles alive now.
        /// </summary>
        public int particleCount => emitted;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, float> parameters = new();

        public void SetFloat(string n, float v) => parameters[n] = v;
    }

    public static class GUILayout
    {
        // The labels drawn by the last OnGUI pass.
        internal static readonly List<string> labels = new();
        public static IReadOnlyList<string> Labels => labels;
        /// <summary>
        /// The options are ignored and the text is only added to the list, as nothing is drawn.
        /// </summary>
        public static void Label(string text, params object[] options) => labels.Add(text);
    }
}
