/*
 * Exercises the question editor's media handling. Each test starts in the create scene with board
 * 'Quiz' and question (0,0) open. Paths go in through queued file-browser choices, and the test
 * checks the stored bytes, the mediaSize entries and the previews. Images are written as real PNGs
 * during the test, audio comes from data/ton.mp3, and the stored question is read back through the
 * editor's questions list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AnotherFileBrowser.Windows;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MediaTests : Szene
{
    readonly CreateScript c;
    /// <summary>
    /// Reads the open question fresh on each access, so it reflects edits made since the last read.
    /// </summary>
    Question Frage => Get<List<List<Question>>>(c, "questions")[0][0];

    public MediaTests()
    {
        SaveBoard("Quiz");
        Manager<MainMenue>().OpenCreateScene();
        c = Manager<CreateScript>();
        // Selects the board and then question (0,0), which is the question the Frage property
        // reads.
        c.BoardClick("Quiz");
        c.QuestionClick(0, 0);
    }

    string Bild(int _w, int _h)
    {
        // RGBA takes four bytes per pixel. The values i*7 wrap modulo 256, giving a varied pattern
        // that can be compared after decoding.
        byte[] rgba = new byte[_w * _h * 4];
        for (int i = 0; i < rgba.Length; i++) rgba[i] = (byte)(i * 7);
        // The file name includes the width, so two images in one test get separate files.
        string pfad = data + "/bild" + _w + ".png";
        using (FileStream f = File.Create(pfad)) new ImageWriter().WritePng(rgba, _w, _h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, f);
        return pfad;
    }

    void Waehle(string _pfad, Action _klick)
    {
        // The path is queued before the click, so the file browser opened by the click returns it.
        FileBrowser.choices.Enqueue(_pfad);
        _klick();
    }

    [Fact]
    public void BilderWerdenAlsPngGespeichertUndAngezeigt()
    {
        Waehle(Bild(800, 200), () => c.SelectImage(true));
        Waehle(Bild(100, 200), () => c.SelectImage(false));
        // mediaSize[0] and mediaSize[2] hold the byte lengths of the question image and the answer
        // image.
        Assert.Equal(Frage.image.Length, Frage.mediaSize[0]);
        Assert.Equal(Frage.answerImage.Length, Frage.mediaSize[2]);
        RawImage frage = Get<RawImage>(c, "frageImageDisplay"), antwort = Get<RawImage>(c, "antwortImageDisplay");
        Assert.True(frage.gameObject.activeSelf && antwort.gameObject.activeSelf);
        // The expected sizes match fitting into a 400 by 250 box: 800x200 scaled by 0.5 gives
        // 400x100, and 100x200 scaled by 1.25 gives 125x250.
        Assert.Equal((400f, 100f), (frage.transform.sizeDelta.x, frage.transform.sizeDelta.y));
        Assert.Equal((125f, 250f), (antwort.transform.sizeDelta.x, antwort.transform.sizeDelta.y));
        ImageResult png = ImageResult.FromMemory(Frage.image, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        // The pixels decoded from the stored bytes must equal the source file's pixels.
        Assert.Equal(ImageResult.FromMemory(File.ReadAllBytes(data + "/bild800.png")).Data, png.Data);
    }

    [Fact]
    public void TonWirdAlsWavGespeichertUndGespielt()
    {
        // The first selection uses a relative path and the second an absolute one; both are
        // expected to load.
        Waehle("data/ton.mp3", () => c.SelectAudio(true));
        Waehle(Path.GetFullPath("data/ton.mp3"), () => c.SelectAudio(false));
        // The stored audio begins with a RIFF header, so it is WAV data rather than the chosen MP3
        // bytes.
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(Frage.audio, 0, 4));
        Assert.Equal(Frage.answerAudio.Length, Frage.mediaSize[3]);
        Assert.Equal(4032, Get<AudioClip>(c, "answerSound").samples);
        Assert.True(Shown(c, "frageSoundButton") && Shown(c, "antwortSoundButton"));
        c.PlayAudio(false);
        Assert.Same(Get<AudioClip>(c, "answerSound"), c.GetComponent<AudioSource>().playing);
    }

    [Fact]
    public void WiederGeoeffneteFrageZeigtBilderUndToene()
    {
        Waehle(Bild(300, 300), () => c.SelectImage(true));
        Waehle("data/ton.mp3", () => c.SelectAudio(true));
        AudioClip vorher = Get<AudioClip>(c, "questionSound");
        c.SaveQuestionEdit();
        Get<RawImage>(c, "frageImageDisplay").gameObject.SetActive(false);
        c.QuestionClick(0, 0);
        // After saving, hiding the preview and reopening the question, the 300x300 image is
        // expected to be visible again at 250 high.
        Assert.Equal(250f, Get<RawImage>(c, "frageImageDisplay").transform.sizeDelta.y);
        Assert.True(Get<RawImage>(c, "frageImageDisplay").gameObject.activeSelf);
        AudioClip nachher = Get<AudioClip>(c, "questionSound");
        // The reopened clip is rebuilt from the stored data, and its channels, frequency and
        // sample count must match the clip from before saving.
        Assert.Equal((vorher.channels, vorher.frequency, vorher.samples), (nachher.channels, nachher.frequency, nachher.samples));
        c.PlayAudio(true);
        Assert.Same(nachher, c.GetComponent<AudioSource>().playing);
    }

    [Fact]
    public void FehlendeDateiAendertNichts()
    {
        StringWriter log = new StringWriter();
        // Captures console output to check that the missing audio file is reported.
        Console.SetOut(log);
        Waehle(data + "/fehlt.png", () => c.SelectImage(true));
        Waehle(data + "/fehlt.mp3", () => c.SelectAudio(true));
        // Puts a standard output writer back so later output does not go into the captured log.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("fehlt.mp3", log.ToString());
        // All four media sizes stay zero and no sound button appears.
        Assert.Equal(new int[4], Frage.mediaSize);
        Assert.False(Shown(c, "frageSoundButton"));
    }
}
