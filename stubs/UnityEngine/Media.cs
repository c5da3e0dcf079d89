// Stand-in for Unity's textures, audio and display (UnityEngine): Texture2D decodes with
// StbImageSharp and encodes PNG with StbImageWriteSharp; AudioSource remembers what it plays;
// Screen and QualitySettings are a plain display with a short list of resolutions.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] pixels; // RGBA, Zeile fuer Zeile

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            pixels = image.Data;
            // Returns true whenever it returns, unlike Unity's LoadImage, which returns false for
            // data it cannot decode.
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public enum AudioType { MPEG }

    public class AudioClip : Object
    {
        internal float[] data = new float[0]; // verschraenkte Samples
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        public int samples => data.Length / channels;
        public float length => samples / (float)frequency;

        internal static AudioClip Create(string _name, float[] _data, int _channels, int _frequency) =>
            new AudioClip { name = _name, data = _data, channels = _channels, frequency = _frequency };
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        // Der gespielte Clip bleibt bis Stop
        public AudioClip playing { get; private set; }
        /// <summary>
        /// Only records the clip and mixes nothing, unlike Unity, which plays it; tests read
        /// playing to see what was started.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => playing = clip;
        public void Stop() => playing = null;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of three modes, unlike Unity, which lists what the display supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };
        public static Resolution currentResolution { get; private set; } = resolutions[1];
        public static bool fullScreen = true;

        static Screen() => World.reset += () => { currentResolution = resolutions[1]; fullScreen = true; };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        static QualitySettings() => World.reset += () => level = 3;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }
}
