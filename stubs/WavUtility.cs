// Stand-in for the outside WavUtility script: converts an AudioClip to 16-bit PCM WAV bytes and
// back. ToAudioClip's second argument is the sample (counted from 1) the clip starts at.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
    public static byte[] FromAudioClip(AudioClip clip)
    {
        using MemoryStream stream = new MemoryStream();
        using BinaryWriter w = new BinaryWriter(stream);
        int dataSize = clip.data.Length * 2;
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        w.Write(36 + dataSize);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16);
        w.Write((short)1);
        w.Write((short)clip.channels);
        w.Write(clip.frequency);
        w.Write(clip.frequency * clip.channels * 2);
        w.Write((short)(clip.channels * 2));
        w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(dataSize);
        foreach (float s in clip.data) w.Write((short)(Math.Clamp(s, -1f, 1f) * short.MaxValue));
        w.Flush();
        return stream.ToArray();
    }

    public static AudioClip ToAudioClip(byte[] fileBytes, int firstSample = 1, string name = "wav")
    {
        int channels = BitConverter.ToInt16(fileBytes, 22);
        int frequency = BitConverter.ToInt32(fileBytes, 24);
        int pos = 12;
        while (Encoding.ASCII.GetString(fileBytes, pos, 4) != "data") pos += 8 + BitConverter.ToInt32(fileBytes, pos + 4);
        int count = BitConverter.ToInt32(fileBytes, pos + 4) / 2;
        int skip = (firstSample - 1) * channels;
        float[] data = new float[count - skip];
        for (int i = 0; i < data.Length; i++) data[i] = BitConverter.ToInt16(fileBytes, pos + 8 + (skip + i) * 2) / (float)short.MaxValue;
        return AudioClip.Create(name, data, channels, frequency);
    }
}
