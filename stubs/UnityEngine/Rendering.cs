// Stand-in for the engine's renderers, meshes, materials, shaders, textures and immediate-mode graphics:
// written from the game's calls; nothing is drawn, values the game reads back are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Never changed in place (a new array each time), so a copied renderer never shares a change.
        Material[] m_Shared = new Material[1];
        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; }
        /// <summary>
        /// In Unity isVisible is true only while some camera renders the object; here it simply
        /// follows enabled.
        /// </summary>
        public bool isVisible { get { return enabled; } }

        // The first read of a slot through material/materials copies its shared material; the copy
        // belongs to this renderer and is its shared material from then on.
        Material Own(int i)
        {
            Material m = m_Shared[i];
            if (m == null || ReferenceEquals(m.owner, this)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)", owner = this };
            Material[] a = (Material[])m_Shared.Clone();
            a[i] = copy;
            m_Shared = a;
            return copy;
        }

        void SetFirst(Material m)
        {
            Material[] a = m_Shared.Length > 0 ? (Material[])m_Shared.Clone() : new Material[1];
            a[0] = m;
            m_Shared = a;
        }

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { SetFirst(value); }
        }

        public Material material
        {
            get { return m_Shared.Length > 0 ? Own(0) : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Shared.Length; i++) Own(i);
                return (Material[])m_Shared.Clone();
            }
        }

        // World box around the mesh (or estimated text) of this object; a zero box at the position otherwise.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 pos = t != null ? t.position : Vector3.zero;
                Bounds local;
                MeshFilter mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
                TextMesh tm = GetComponent(typeof(TextMesh)) as TextMesh;
                if (mf != null && mf.sharedMesh != null) local = mf.sharedMesh.bounds;
                else if (tm != null) local = tm.LocalBounds();
                else return new Bounds(pos, Vector3.zero);
                if (t == null) return local;
                Vector3 c = local.center, e = local.extents;
                Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? -e.x : e.x, (i & 2) != 0 ? -e.y : e.y, (i & 4) != 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    // Nothing is drawn, so the line's points are not kept.
    public class LineRenderer : Renderer
    {
        public void SetColors(Color start, Color end) { }
        public void SetWidth(float start, float end) { }
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Like Renderer.material: the first read copies the shared mesh for this filter.
        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null || ReferenceEquals(m.owner, this)) return m;
                sharedMesh = m.Copy();
                sharedMesh.owner = this;
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv1 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_Triangles = new List<int[]> { new int[0] };
        internal Component owner;     // the filter that made this copy through MeshFilter.mesh

        public Mesh() { }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.m_Vertices = m_Vertices; m.m_Normals = m_Normals; m.m_Uv = m_Uv; m.m_Uv1 = m_Uv1; m.m_Colors = m_Colors;
            m.m_Triangles = new List<int[]>(m_Triangles);
            m.bounds = bounds;
            return m;
        }

        // The arrays are copied in and out, as the engine does.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Copy(value); } }
        public Vector2[] uv1 { get { return (Vector2[])m_Uv1.Clone(); } set { m_Uv1 = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in m_Triangles) all.AddRange(t);
                return all.ToArray();
            }
            set { m_Triangles = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return m_Triangles.Count; }
            set
            {
                while (m_Triangles.Count < value) m_Triangles.Add(new int[0]);
                if (value >= 1 && m_Triangles.Count > value) m_Triangles.RemoveRange(value, m_Triangles.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])m_Triangles[submesh].Clone(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (m_Triangles.Count <= submesh) m_Triangles.Add(new int[0]);
            m_Triangles[submesh] = Copy(triangles);
        }

        public Bounds bounds { get; private set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            bounds = b;
        }

        static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();

        // There is nothing to compile: every name gives one named shader object, the same one each time.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it cannot find; here only a null name
            // gives null, and any other name yields a shader.
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalVector(string propertyName, Vector4 vec) { s_GlobalVectors[propertyName] = vec; }
    }

    public class Material : Object
    {
        enum Kind { Color, Vector, Float, Texture }

        // A list of values rather than a dictionary, so that Object.Instantiate copies it.
        struct Prop
        {
            public string name;
            public Kind kind;
            public Vector4 value;
            public Texture texture;
        }

        List<Prop> m_Props = new List<Prop>();
        internal Component owner;     // the renderer that made this copy through Renderer.material

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            m_Props = new List<Prop>(source.m_Props);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// This is fixed at 1 here; in Unity it is the number of passes in the material's shader.
        /// </summary>
        public int passCount { get { return 1; } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        int Find(string propertyName, bool texture)
        {
            for (int i = 0; i < m_Props.Count; i++)
                if (m_Props[i].name == propertyName && (m_Props[i].kind == Kind.Texture) == texture) return i;
            return -1;
        }

        void Set(string propertyName, Kind kind, Vector4 value, Texture texture)
        {
            Prop p = new Prop { name = propertyName, kind = kind, value = value, texture = texture };
            int i = Find(propertyName, kind == Kind.Texture);
            if (i >= 0) m_Props[i] = p; else m_Props.Add(p);
        }

        // An unset "_Color" reads white, the usual shader default; other unset values read zero.
        Vector4 Get(string propertyName)
        {
            int i = Find(propertyName, false);
            if (i >= 0) return m_Props[i].value;
            return propertyName == "_Color" ? new Vector4(1f, 1f, 1f, 1f) : Vector4.zero;
        }

        public Color GetColor(string propertyName) { return Get(propertyName); }
        public void SetColor(string propertyName, Color color) { Set(propertyName, Kind.Color, new Vector4(color.r, color.g, color.b, color.a), null); }
        public Vector4 GetVector(string propertyName) { return Get(propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { Set(propertyName, Kind.Vector, vector, null); }
        public float GetFloat(string propertyName) { return Get(propertyName).x; }
        public void SetFloat(string propertyName, float value) { Set(propertyName, Kind.Float, new Vector4(value, 0f, 0f, 0f), null); }

        public Texture GetTexture(string propertyName)
        {
            int i = Find(propertyName, true);
            return i >= 0 ? m_Props[i].texture : null;
        }

        public void SetTexture(string propertyName, Texture texture) { Set(propertyName, Kind.Texture, Vector4.zero, texture); }

        /// <summary>
        /// In Unity the answer depends on the properties the shader declares. Here "_Color" and
        /// "_MainTex" always count, whatever the shader, and any other name counts once it has been
        /// set.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || Find(propertyName, false) >= 0 || Find(propertyName, true) >= 0;
        }

        /// <summary>
        /// This always returns true and changes no render state here; in Unity it activates the
        /// given pass of the shader for drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[][] m_Mips;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width; m_Height = height;
            this.format = format;
            int count = 1;
            if (mipmap) for (int s = Math.Max(width, height); s > 1; s >>= 1) count++;
            mipmapCount = count;
            m_Mips = new Color[count][];
            name = "";
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        int MipWidth(int level) { return Math.Max(1, m_Width >> level); }
        int MipHeight(int level) { return Math.Max(1, m_Height >> level); }

        Color[] Mip(int level)
        {
            if (m_Mips[level] == null) m_Mips[level] = new Color[MipWidth(level) * MipHeight(level)];
            return m_Mips[level];
        }

        // Coordinates wrap around (repeat), as the default wrap mode does.
        public Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0) return new Color();
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return Mip(0)[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Mip(0)[y * m_Width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }

        public Color[] GetPixels(int miplevel) { return (Color[])Mip(miplevel).Clone(); }

        public void SetPixels(Color[] colors, int miplevel)
        {
            Color[] mip = Mip(miplevel);
            Array.Copy(colors, mip, Math.Min(colors.Length, mip.Length));
        }

        // Nothing is ever drawn, so there is nothing on screen to read back.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>
        /// Apply does nothing here; in Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// In Unity, makeNoLongerReadable set to true drops the texture's readable copy, so later
        /// pixel reads fail. Here both arguments are ignored and the pixels stay readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // An 8-bit RGBA PNG of the top mip level.
        public byte[] EncodeToPNG()
        {
            Color[] px = Mip(0);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + m_Width * 4];
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color c = px[y * m_Width + x];
                        row[1 + x * 4] = ToByte(c.r); row[2 + x * 4] = ToByte(c.g); row[3 + x * 4] = ToByte(c.b); row[4 + x * 4] = ToByte(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)m_Width); WriteBE(ihdr, 4, (uint)m_Height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads a PNG (by the BigGustave package) into this texture, which takes its size; false if it is no PNG.
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also reads JPG data; here any data that BigGustave cannot open as
            // a PNG makes the method return false.
            BigGustave.Png png;
            try { png = BigGustave.Png.Open(data); }
            catch (Exception) { return false; }
            m_Width = png.Width; m_Height = png.Height;
            m_Mips = new Color[mipmapCount = 1][];
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    BigGustave.Pixel p = png.GetPixel(x, y);
                    SetPixel(x, m_Height - 1 - y, new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f));
                }
            }
            return true;
        }

        static byte ToByte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }

        static void WriteBE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            byte[] tail = new byte[4];
            WriteBE(tail, 0, ~crc);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format; name = "";
        }

        public int depth { get; private set; }
        public RenderTextureFormat format { get; private set; }
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Unity hands back pooled textures that were released earlier; here each call makes a new
        /// texture, and ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { }

        public bool Create() { return true; }
        public void Release() { }
    }

    // Immediate-mode drawing: nothing is drawn.
    public static class GL
    {
        public const int QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void TexCoord3(float x, float y, float z) { }
        public static void LoadOrtho() { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void SetRevertBackfacing(bool revertBackFaces) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// dest is left unchanged here; in Unity Blit copies source into dest on the GPU.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
