// Stand-in for the Unity engine's asset types (UnityEngine): TextAsset (text/bytes of a Resources file),
// Sprite, Texture, Texture2D, Material, Shader, AudioClip, ScriptableObject, RuntimeAnimatorController,
// AnimationClip. Apart from TextAsset they are blank placeholders that only hold the values set on them.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public byte[] bytes => m_Bytes;
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        internal int m_Width = 1, m_Height = 1;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        internal Texture2D() : this(1, 1) { }
        public bool LoadImage(byte[] data)
        {
            // Reads the size from a PNG header; the pixels are not decoded.
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            // Any non-empty data counts as loaded here, and only a PNG header changes the size,
            // while Unity decodes the PNG or JPG pixels and returns false for data it cannot read.
            return data != null && data.Length > 0;
        }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        internal Sprite() { m_Texture = new Texture2D(1, 1); m_Rect = new Rect(0, 0, 1, 1); }
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find, but this stub makes a new Shader for any
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        internal Material() { }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationClip : Object { }
}
