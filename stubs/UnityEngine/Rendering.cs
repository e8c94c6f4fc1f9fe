// Stand-in for UnityEngine's rendering data (Renderer, Mesh, Material, Shader, Graphics, QualitySettings,
// ColorUtility, Gizmos): values are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>Keeps the namespace visible to other assemblies (an empty one is not).</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine
{
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Shared = new Material[0];
        bool m_Instanced;

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = (Material[])value.Clone(); m_Instanced = false; }
        }

        /// <summary>As in Unity, the first read copies the shared materials into this renderer's own.</summary>
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Shared.Length; i++)
                    {
                        if (m_Shared[i] != null)
                        {
                            m_Shared[i] = new Material(m_Shared[i]);
                        }
                    }
                    m_Instanced = true;
                }
                return (Material[])m_Shared.Clone();
            }
            set { m_Shared = (Material[])value.Clone(); m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>The first read copies a shared mesh into this filter's own (as in Unity).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Own == null)
                {
                    m_Own = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
                    sharedMesh = m_Own;
                }
                return m_Own;
            }
            set { sharedMesh = m_Own = value; }
        }

        Mesh m_Own;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public int subMeshCount = 1;
        public Bounds bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = (int[])value.Clone(); }
        }

        /// <summary>Drops the vertices, triangles and their data, as Unity does before a smaller rebuild.</summary>
        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name, m_Vertices = m_Vertices, m_Triangles = m_Triangles, uv = (Vector2[])uv.Clone(),
                normals = (Vector3[])normals.Clone(), subMeshCount = subMeshCount, bounds = bounds
            };
        }

        /// <summary>Area-weighted face normals summed per vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            normals = n;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>Any name gives a shader of that name (no shader assets exist here).</summary>
        public static Shader Find(string name)
        {
            // Unlike Unity, where Shader.Find returns null for a name it cannot find, this stub
            // never returns null and builds a new Shader on every call, so two finds of one name
            // give two different objects.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }
    }

    /// <summary>Named properties in one table; color and mainTexture are "_Color" and "_MainTex".</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Props)
            {
                m_Props[p.Key] = p.Value;
            }
        }

        T Get<T>(string name, T fallback)
        {
            object v;
            return m_Props.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        /// <summary>
        /// Unity answers from the properties the material's shader declares, so a property is
        /// present even if never set; here only names stored by a Set call count, and color or
        /// mainTexture count only after they have been assigned.
        /// </summary>
        public bool HasProperty(string name) { return m_Props.ContainsKey(name); }

        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_Scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_Scale", Vector2.one); }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }
    }

    public static class Graphics
    {
        /// <summary>No-op: no pixels exist here.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        /// <summary>
        /// Unity renders source into dest, through this material's shader when one is passed; here
        /// nothing is written, and mat and pass are ignored.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// In Unity this is a read-only property reporting the project's color space; here it is a
        /// writable field that starts at Gamma and stays there unless code assigns it.
        /// </summary>
        public static ColorSpace activeColorSpace = ColorSpace.Gamma;
    }

    public static class ColorUtility
    {
        static string Hex(float c) { return Mathf.RoundToInt(Mathf.Clamp01(c) * 255f).ToString("X2"); }

        public static string ToHtmlStringRGB(Color c) { return Hex(c.r) + Hex(c.g) + Hex(c.b); }
        public static string ToHtmlStringRGBA(Color c) { return Hex(c.r) + Hex(c.g) + Hex(c.b) + Hex(c.a); }
    }

    /// <summary>Editor drawing: no-ops.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
