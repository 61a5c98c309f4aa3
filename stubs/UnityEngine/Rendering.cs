// Stand-in for the Unity engine: renderers, materials, shaders, meshes, textures and sprites.
// Nothing is drawn; they keep what the scripts set and give it back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal Renderer() { }

        Material _material;

        public bool enabled { get; set; } = true;
        public Bounds bounds { get { return Physics.BoundsOf(this, null); } }

        public Material sharedMaterial
        {
            get { return _material == null ? (_material = new Material()) : _material; }
            internal set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal MeshRenderer() { }
    }

    public class MeshFilter : Component
    {
        internal MeshFilter() { }

        public Mesh sharedMesh { get; set; }
    }

    public class Material : Object
    {
        internal Material() { }

        internal readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }

        public void SetTextureOffset(string n, Vector2 o)
        {
            textureOffsets[n] = o;
        }
    }

    public class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string n)
        {
            // Any name gives a new shader here, unlike Unity, which returns null for a shader it
            // cannot find.
            return new Shader { name = n };
        }
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void RecalculateNormals() { }

        // Centre and size of the box around the vertices (zero for an empty mesh).
        internal void Extent(out Vector3 center, out Vector3 size)
        {
            center = size = Vector3.zero;
            if (vertices == null || vertices.Length == 0)
            {
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            center = (min + max) * 0.5f;
            size = max - min;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 0
    }

    public class Texture : Object
    {
        internal Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int w, int h, TextureFormat f, bool mip)
        {
            width = w;
            height = h;
        }

        // Reads the size from PNG (IHDR) or JPEG (SOF0/1/2) data; other data is refused.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                width = Be(data, 16, 4);
                height = Be(data, 20, 4);
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 3 < data.Length && data[i] == 0xFF)
            {
                byte m = data[i + 1];
                if (m == 0xFF)
                {
                    i++;
                    continue;
                }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD9))
                {
                    i += 2;
                    continue;
                }
                if (m >= 0xC0 && m <= 0xC2)
                {
                    if (i + 8 >= data.Length)
                    {
                        return false;
                    }
                    height = Be(data, i + 5, 2);
                    width = Be(data, i + 7, 2);
                    return true;
                }
                i += 2 + Be(data, i + 2, 2);
            }
            return false;
        }

        /// <summary>
        /// Does nothing here; Unity converts the texture to a compressed format.
        /// </summary>
        public void Compress(bool hq) { }

        static int Be(byte[] d, int at, int n)
        {
            int v = 0;
            for (int k = 0; k < n; k++)
            {
                v = (v << 8) | d[at + k];
            }
            return v;
        }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        internal Texture2D texture;

        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot)
        {
            // Rect and pivot are ignored here; Unity stores both with the sprite.
            return new Sprite { texture = t };
        }
    }
}
