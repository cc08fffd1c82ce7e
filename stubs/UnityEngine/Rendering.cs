// Stand-in for UnityEngine's renderers, materials, sprites, textures, particles and audio: state only, nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public partial class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Vector2 mainTextureOffset { get; set; }
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i >= 0 && x + i < width && y + j >= 0 && y + j < height) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixels set since the last Apply to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        Rect rect;
        Vector2 pivot;
        float pixelsPerUnit;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public partial class ParticleSystem : Component
    {
        bool playing;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true;
        }
    }

    public partial class AudioClip : Object { }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying then stays true until Stop, even for a clip that does not loop, unlike Unity,
        /// where it turns false once the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public static partial class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
