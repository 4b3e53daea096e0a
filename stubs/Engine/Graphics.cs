// Stand-in for the Unity engine's rendering objects (textures, sprites, materials, renderers,
// animators, canvas groups). Nothing is drawn here: they keep the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB565 = 7, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        static long s_NextPtr = 1;
        readonly IntPtr m_Ptr = new IntPtr(s_NextPtr++);
        public IntPtr GetNativeTexturePtr() { return m_Ptr; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The mipChain argument is ignored and no mipmaps are kept in this stub, whereas Unity
            // builds a mip chain for the texture when it is true.
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        /// <summary>Takes the size of the encoded image; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the width and height are read from the encoded header and no pixels are decoded
            // here, unlike Unity, which loads the image's pixel data into the texture.
            if (!MediaInfo.TryReadImageSize(data, out int w, out int h))
                return false;
            width = w;
            height = h;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    /// <summary>Shader properties by name.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out var v) ? v : new Color(0, 0, 0, 0); }
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    /// <summary>Records the state it was told to play.</summary>
    public class Animator : Behaviour
    {
        public string currentState { get; private set; }
        public void Play(string stateName) { currentState = stateName; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
