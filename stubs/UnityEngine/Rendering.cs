// Stand-in for the engine's rendering types: renderers, meshes, materials, shaders, textures, particles, fonts (data holders, no drawing).
using System;

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        OneMinusDstColor = 4,
    }

    public enum CullMode
    {
        Off = 0,
    }

    public enum CompareFunction
    {
        Disabled = 0,
    }

    public enum GraphicsDeviceType
    {
        Null = 4,
    }
}

namespace UnityEngine
{
    public enum MeshTopology
    {
        Lines = 3,
    }

    public enum TextureFormat
    {
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// <summary>
        /// Any name yields a new Shader here, so the result is never null; Unity returns null when
        /// no shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static void WarmupAllShaders()
        {
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        /// <summary>
        /// This and SetTexture drop their values, so nothing set by name can be read back, unlike
        /// Unity, which stores them on the material.
        /// </summary>
        public void SetInt(string name, int value)
        {
        }

        public void SetTexture(string name, Texture value)
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // The engine's built-in small white texture, one shared object.
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "UnityWhite" };

        // Places the textures side by side, left to right, scaled down to fit maximumAtlasSize;
        // returns one rect per input in 0..1 atlas coordinates and takes the atlas size.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            var w = 0;
            var h = 0;
            foreach (var t in textures)
            {
                w += (t == null ? 0 : t.width) + padding;
                h = Math.Max(h, t == null ? 0 : t.height);
            }
            w = Math.Max(w - padding, 1);
            h = Math.Max(h, 1);
            var scale = Math.Min(1f, Math.Min((float)maximumAtlasSize / w, (float)maximumAtlasSize / h));
            width = Math.Max(1, (int)(w * scale));
            height = Math.Max(1, (int)(h * scale));
            var rects = new Rect[textures.Length];
            var x = 0;
            for (var i = 0; i < textures.Length; ++i)
            {
                var tw = textures[i] == null ? 0 : textures[i].width;
                var th = textures[i] == null ? 0 : textures[i].height;
                rects[i] = new Rect((float)x / w, 0f, (float)tw / w, (float)th / h);
                x += tw + padding;
            }
            return rects;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int subMeshCount { get; set; } = 1;

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
        }

        public void RecalculateBounds()
        {
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
        }

        /// <summary>
        /// Only subMeshCount changes; no vertices or indices are merged into this mesh, unlike
        /// Unity.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set { m_mesh = value; }
        }

        /// <summary>
        /// Reads return the stored mesh itself, the same object as sharedMesh; Unity duplicates a
        /// shared mesh the first time this is read.
        /// </summary>
        public Mesh mesh
        {
            get { return m_mesh ?? (m_mesh = new Mesh { name = gameObject.name }); }
            set { m_mesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material m_material;

        public bool enabled { get; set; } = true;
        public bool isVisible { get; set; } = true;

        // One stored material (no per-renderer copy); a blank one until set.
        public Material sharedMaterial
        {
            get { return m_material ?? (m_material = new Material(null) { name = gameObject.name }); }
            set { m_material = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { m_material = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;

        public void Stop()
        {
        }
    }

    public sealed class Font : Object
    {
    }
}
