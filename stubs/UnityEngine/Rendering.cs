// Engine stand-in (not Unity): cameras, screen and quality settings, renderers, materials, textures, meshes,
// text and particles. Nothing is drawn: each keeps what is set on it that the code reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Field of view and near distance are fixed at 60 degrees and 0.3 here; in Unity,
        /// fieldOfView and nearClipPlane are settable properties of each camera.
        /// </summary>
        const float near = 0.3f, fieldOfView = 60;
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;

        float aspect => (float)Screen.width / Screen.height;
        // Half the view's height at distance d in front of the camera.
        float HalfHeight(float d) => orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Screen pixels (x, y) and z = distance in front of the camera, to world space.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x / Screen.width * 2 - 1) * h * aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
            return new Vector3((local.x / (h * aspect) + 1) * 0.5f * Screen.width, (local.y / h + 1) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(pos.x, pos.y, near));
            return new Ray(start, orthographic ? transform.rotation * Vector3.forward : start - transform.position);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    // The window: 1920x1080 full screen until SetResolution changes it. As Unity does, the last size and mode are
    // kept in PlayerPrefs, so a start begins with them.
    public sealed class Screen
    {
        /// <summary>
        /// resolutions always gives these nine sizes here, whatever the display, where Unity lists
        /// the modes the monitor supports.
        /// </summary>
        static readonly int[,] modes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 } };
        public static int width => PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920);
        public static int height => PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080);
        public static bool fullScreen { get => PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) != 0; set => PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions
        {
            get
            {
                var r = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < r.Length; i++) r[i] = new Resolution { width = modes[i, 0], height = modes[i, 1] };
                return r;
            }
        }
        /// <summary>
        /// The new size is read back at once through width and height here; Unity applies a
        /// resolution change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0) { PlayerPrefs.SetInt("Screenmanager Resolution Width", width); PlayerPrefs.SetInt("Screenmanager Resolution Height", height); }
            fullScreen = fullscreen;
        }
    }

    public sealed class QualitySettings
    {
        /// <summary>
        /// The six level names are fixed here; Unity takes them from the project's quality
        /// settings.
        /// </summary>
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        const int defaultLevel = 3;
        static int level = defaultLevel;
        static QualitySettings() { Engine.Resetting += () => { level = defaultLevel; vSyncCount = 1; }; }
        public static string[] names => (string[])levels.Clone();
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, levels.Length - 1);
    }

    public class Renderer : Component
    {
        Material m_Material;
        int m_MaterialOwner;
        public bool enabled { get; set; } = true;
        // Like Unity: the first read gives this renderer its own copy of the material (a blank one if it has none).
        public Material material
        {
            get
            {
                if (m_MaterialOwner != GetInstanceID())
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Standard"));
                    m_MaterialOwner = GetInstanceID();
                }
                return m_Material;
            }
            set { m_Material = value; m_MaterialOwner = GetInstanceID(); }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public Color startColor { get; private set; } = Color.white;
        public int positionCount => positions.Length;
        /// <summary>
        /// Only the start colour is kept and end is ignored, where Unity's SetColors sets both ends
        /// of the line.
        /// </summary>
        public void SetColors(Color start, Color end) => startColor = start;
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < positions.Length) positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1;
        public TextAnchor anchor { get; set; }
        public float lineSpacing { get; set; } = 1;
    }

    public sealed class Font : Object { }
    public sealed class Sprite : Object { }

    public class Texture : Object { }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    // Nothing reads pixels back here, so none are kept; Apply has no GPU to upload to.
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, even one that does not exist, where Unity's
        /// Shader.Find returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Properties by name, as a shader would read them. color is "_Color", mainTexture "_MainTex".
    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        int m_PropsOwner;
        Dictionary<string, object> Props
        {
            get
            {
                if (m_PropsOwner != GetInstanceID()) { m_Props = new Dictionary<string, object>(m_Props); m_PropsOwner = GetInstanceID(); }
                return m_Props;
            }
        }
        public Material(Shader shader) { this.shader = shader; m_PropsOwner = GetInstanceID(); }
        public Material(Material source) : this(source.shader) { name = source.name; m_Props = new Dictionary<string, object>(source.Props); }

        public Shader shader { get; private set; }
        public Color color { get => Get("_Color", Color.white); set => Props["_Color"] = value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        T Get<T>(string key, T fallback) => Props.TryGetValue(key, out object v) && v is T t ? t : fallback;
        public void SetTexture(string name, Texture value) => Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureScale(string name, Vector2 value) => Props[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
        public void SetTextureOffset(string name, Vector2 value) => Props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
        public void SetVector(string name, Vector4 value) => Props[name] = value;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
        // Normals only light what is drawn, and nothing is drawn here.
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        int m_MeshOwner;
        // Like Unity: the first read gives this filter its own mesh.
        public Mesh mesh
        {
            get
            {
                if (m_MeshOwner != GetInstanceID() || m_Mesh == null)
                {
                    var m = new Mesh();
                    if (m_Mesh != null) { m.vertices = (Vector3[])m_Mesh.vertices.Clone(); m.triangles = (int[])m_Mesh.triangles.Clone(); m.uv = (Vector2[])m_Mesh.uv.Clone(); }
                    m_Mesh = m; m_MeshOwner = GetInstanceID();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_MeshOwner = GetInstanceID(); }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSpeed { get; set; } = 5;
        public float startSize { get; set; } = 1;
        public float startRotation { get; set; }
        public int maxParticles { get; set; } = 1000;
        /// <summary>
        /// Play and Stop do nothing here and leave enableEmission as it is; in Unity they start and
        /// stop the system's emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }
}
