// Stand-in for the Unity engine (not the real engine): materials, renderers, lights, GL and settings that keep state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    /// <summary>Shader.Find returns a shader of that name for any non-empty name (one instance per name).</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        /// <summary>
        /// An unknown name still yields a new shader here, unlike Unity, where Shader.Find gives
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader(name);
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    /// <summary>Keeps every property it is given; HasProperty is always true; nothing is drawn.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>
        /// Always true here, whatever the pass index; Unity returns false when the pass cannot be
        /// set and nothing should then be rendered.
        /// </summary>
        public bool SetPass(int pass) => true;
        /// <summary>
        /// Unity answers from the shader's properties and gives false for one the shader lacks.
        /// </summary>
        public bool HasProperty(string propertyName) => true;

        public void SetColor(string propertyName, Color color) => _colors[propertyName ?? ""] = color;
        /// <summary>White for a colour never set.</summary>
        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName ?? "", out Color c) ? c : Color.white;
        public void SetFloat(string propertyName, float value) => _floats[propertyName ?? ""] = value;
        public void SetTexture(string propertyName, Texture texture) => _textures[propertyName ?? ""] = texture;
        public Texture GetTexture(string propertyName) => _textures.TryGetValue(propertyName ?? "", out Texture t) ? t : null;
        public void SetMatrix(string propertyName, Matrix4x4 matrix) => _matrices[propertyName ?? ""] = matrix;
    }

    public class Mesh : Object { }

    /// <summary>Six non-null materials by default (a skybox prefab reads indices 0..5); material is materials[0].</summary>
    public class Renderer : Component
    {
        private Material[] _materials;

        private Material[] Mats
        {
            get
            {
                if (_materials == null)
                {
                    _materials = new Material[6];
                    for (int i = 0; i < _materials.Length; i++) _materials[i] = new Material(Shader.Find("Diffuse"));
                }
                return _materials;
            }
        }

        public bool enabled { get; set; } = true;

        public Material[] materials
        {
            get => Mats;
            set => _materials = value ?? new Material[0];
        }

        public Material material
        {
            // Returns the stored first material itself; Unity's material getter hands out a copy
            // owned by this renderer when the material is shared, so changes here reach every
            // holder of the same instance.
            get { Material[] m = Mats; return m.Length > 0 ? m[0] : null; }
            set { Material[] m = Mats; if (m.Length == 0) _materials = new[] { value }; else m[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public LightRenderMode renderMode { get; set; } = LightRenderMode.Auto;
    }

    public class GUIElement : Behaviour { }

    public class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }

        /// <summary>The engine draws each enabled GUITexture every frame, before OnGUI: its pixelInset moved by the transform's
        /// position in screen fractions (y counted from the bottom).</summary>
        internal void Draw()
        {
            Vector3 p = transform.position;
            if (texture != null)
                GUI.Log("GUITexture", new Rect(p.x * Screen.width + pixelInset.x, Screen.height * (1f - p.y) - pixelInset.y - pixelInset.height, pixelInset.width, pixelInset.height), GUI.TextureName(texture), color.a);
        }
    }

    public class GUILayer : Behaviour { }

    /// <summary>Immediate-mode drawing: calls are accepted and ignored.</summary>
    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void IssuePluginEvent(int eventID) { }
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing in this stub; Unity makes rt the active render target for later drawing.
        /// </summary>
        public static void SetRenderTarget(RenderTexture rt) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) => GUI.Log("DrawTexture", screenRect, GUI.TextureName(texture));
    }

    /// <summary>Quality levels with state; the other settings are stored and have no effect.</summary>
    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int s_Level = 5;

        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// Only the index changes here, and applyExpensiveChanges is ignored; the other
        /// QualitySettings values stay as they were, while Unity loads the chosen level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0) index = 0;
            if (index >= s_Names.Length) index = s_Names.Length - 1;
            s_Level = index;
        }

        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static bool softParticles { get; set; } = true;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static int shadowCascades { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static int vSyncCount { get; set; } = 1;
        public static float lodBias { get; set; } = 2f;
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; } = 4096;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float haloStrength { get; set; } = 0.5f;
        public static float flareStrength { get; set; } = 1f;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
