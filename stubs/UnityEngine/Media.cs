/*
 * Stand-in for the engine's sound, camera, texture and 2D art types. No audio device is here, so
 * Play prints the clip's name; no renderer is here, so a render texture stays blank
 * (transparent), and EncodeToPNG writes a real PNG of a texture's pixels.
 */
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public enum CameraClearFlags
    {
        Skybox,
        SolidColor,
    }

    public class Camera : Component
    {
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public RenderTexture targetTexture;
    }

    public enum TextureFormat
    {
        ARGB32,
    }

    public enum RenderTextureFormat
    {
        ARGB32,
    }

    public enum RenderTextureReadWrite
    {
        Default,
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth)
        {
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Object
    {
        readonly int width;
        readonly int height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Copies a block of the active render texture, which nothing draws into, so clear pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                int row = ((destY + y) * width + destX) * 4;
                Array.Clear(pixels, row, Math.Min((int)source.width, width - destX) * 4);
            }
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            // Texture rows run from the bottom up; PNG rows from the top down.
            byte[] rows = new byte[pixels.Length];
            for (int y = 0; y < height; y++)
            {
                Array.Copy(pixels, (height - 1 - y) * width * 4, rows, y * width * 4, width * 4);
            }
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(rows, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    /// <summary>A blank placeholder picture, known by its name.</summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text;
    }
}
