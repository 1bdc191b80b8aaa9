// Stand-in for Unity's asset types (Sprite, Texture, Material, Shader, Mesh): plain state holders, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Cubemap : Texture { }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, unlike Unity, which gives null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string prop, Color c) { colors[prop] = c; }
        public Color GetColor(string prop) => colors.TryGetValue(prop, out Color c) ? c : Color.white;
        public void SetTexture(string prop, Texture t) { textures[prop] = t; }
        public Texture GetTexture(string prop) => textures.TryGetValue(prop, out Texture t) ? t : null;
        public void SetFloat(string prop, float f) { floats[prop] = f; }
        public float GetFloat(string prop) => floats.TryGetValue(prop, out float f) ? f : 0f;
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        /// <summary>
        /// A plain array field, so changing its elements changes the mesh, unlike Unity, whose
        /// colors getter hands out a copy.
        /// </summary>
        public Color[] colors = new Color[0];

        public Mesh() { }
        public Mesh(Mesh source)
        {
            name = source.name;
            verts = (Vector3[])source.verts.Clone();
            colors = (Color[])source.colors.Clone();
        }

        // As in Unity, the getter hands out a copy; assign it back to change the mesh.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public int vertexCount => verts.Length;
    }
}
