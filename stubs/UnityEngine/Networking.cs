// Stand-in for UnityEngine.Networking's web requests on local files: a path or file:// URL is
// read at once in SendWebRequest; a missing file gives ConnectionError and an error text.
// Textures decode through Texture2D, MP3 through NLayer.
using System;
using System.Collections.Generic;
using System.IO;
using NLayer;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; internal set; }
        readonly string uri;

        internal UnityWebRequest(string _uri, DownloadHandler handler)
        {
            uri = _uri;
            downloadHandler = handler;
        }

        /// <summary>
        /// Reads a local file at once and hands back an operation that is already finished, unlike
        /// Unity, which sends the request over the network and completes later.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string file = uri.StartsWith("file://") ? new Uri(uri).LocalPath : uri;
            if (File.Exists(file))
            {
                downloadHandler.Receive(File.ReadAllBytes(file));
                result = Result.Success;
            }
            else
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host: " + uri;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : YieldInstruction { }

    public abstract class DownloadHandler
    {
        internal abstract void Receive(byte[] data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture;
        internal override void Receive(byte[] data)
        {
            texture = new Texture2D(1, 1);
            texture.LoadImage(data);
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip clip;
        internal override void Receive(byte[] data)
        {
            using MpegFile mp3 = new MpegFile(new MemoryStream(data));
            List<float> samples = new List<float>();
            float[] buffer = new float[4096];
            for (int read; (read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0;) samples.AddRange(buffer.AsSpan(0, read));
            clip = AudioClip.Create("mp3", samples.ToArray(), mp3.Channels, mp3.SampleRate);
        }
        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).clip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored and the data is always decoded as MP3, unlike Unity, which decodes
        /// according to the given type.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip());
    }
}
