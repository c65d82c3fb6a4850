// Unity engine stand-in: the blank assets (textures, sprites, materials, clips, fonts) and LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        protected int m_Width = 8, m_Height = 8;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Reads the size from a PNG or JPEG header (pixels are not kept); other data fails and leaves an 8x8 texture.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length && data[i] == 0xFF;)
                {
                    byte marker = data[i + 1];
                    int len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            bool ok = w > 0 && h > 0;
            m_Width = ok ? w : 8; m_Height = ok ? h : 8;
            return ok;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Sprite() { rect = new Rect(0, 0, 8, 8); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    // Named colours kept as set; an unset one reads white.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public int renderQueue { get; set; } = 2000;
        public Material() { }
        public Material(Material source)
        {
            name = source.name; renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
        }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    // A blank clip lasts one second (its length may be given by a view as m_Length).
    public class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;
        public float length => m_Length;
    }

    public class Font : Object { }

    // Unity's built-in layers; any other name gets the next free user layer (8-31), as a project's layer table would.
    public struct LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layers)
            {
                int i = layers.IndexOf(layerName);
                if (i < 0 && layers.Count < 32) { layers.Add(layerName); i = layers.Count - 1; }
                return i;
            }
        }
    }
}
