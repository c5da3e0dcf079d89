/*
 * Tests the settings panel and how it persists to Settings.QuizConfig in the data folder. Panel is
 * the menu's settings component, and Neu builds a fresh SettingsScript that is expected to read
 * the file, so a change made through Panel followed by Neu checks both saving and loading. Applied
 * values are read back from Screen, QualitySettings, the UI controls and the audio sources.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Szene
{
    SettingsScript Panel => Get<GameObject>(Manager<MainMenue>(), "settingsScreen").GetComponent<SettingsScript>();
    static SettingsScript Neu() => new GameObject().AddComponent<SettingsScript>();

    [Fact]
    public void ErsterStartSchreibtStandardwerteUndDefekteDateiAuch()
    {
        SettingsData d = Panel.settingsData;
        // Defaults on first start: fullscreen, quality 5, master volume 50, music and sound volume
        // 100.
        Assert.Equal((true, 5, 50, 100, 100), (d.fullscreen, d.qualityLevel, d.masterVolume, d.musicVolume, d.soundVolume));
        Assert.True(File.Exists(data + "/Settings.QuizConfig"));
        Panel.ChangeMasterVolume(20);
        Assert.Equal(20, Neu().settingsData.masterVolume);
        // A file that cannot be read falls back to the defaults, so master volume is 50 again.
        File.WriteAllText(data + "/Settings.QuizConfig", "kaputt");
        Assert.Equal(50, Neu().settingsData.masterVolume);
    }

    [Fact]
    public void StartWendetEinstellungenAn()
    {
        Panel.ChangeResolution(0);
        Panel.ChangeQuality(2);
        Panel.ChangeSoundVolume(30);
        // Another resolution is set before the new script starts, so the width check shows that
        // the saved index 0 is applied.
        Screen.SetResolution(1920, 1080, true);
        SettingsScript s = Neu();
        Assert.Equal(1280, Screen.currentResolution.width);
        TMP_Dropdown aufl = Get<TMP_Dropdown>(s, "resolutionsDropdown");
        Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, aufl.options);
        Assert.Equal(0, aufl.value);
        Assert.Equal(2, Get<TMP_Dropdown>(s, "graphicsDropdown").value);
        Assert.Equal(30f, Get<Slider>(s, "soundAudio").value);
        Assert.Equal("30", Get<TMP_Text>(s, "soundTxt").text);

        // An index past the three dropdown entries leaves the current 1920 width unchanged.
        Panel.settingsData.resolution = 7;
        Panel.SaveSettings();
        Screen.SetResolution(1920, 1080, true);
        Neu();
        Assert.Equal(1920, Screen.currentResolution.width);
    }

    [Fact]
    public void AenderungenWerdenGespeichert()
    {
        Panel.ChangeResolution(2);
        Panel.ChangeQuality(1);
        Panel.SetFullscreen(false);
        Panel.ChangeMasterVolume(37.8f);
        Panel.ChangeMusicVolume(12);
        Panel.ChangeSoundVolume(0);
        Assert.Equal((2560, false, 1), (Screen.currentResolution.width, Screen.fullScreen, QualitySettings.GetQualityLevel()));
        // The de-DE culture set in Szene prints the decimal comma.
        Assert.Equal("37,8", Get<TMP_Text>(Panel, "masterTxt").text);
        SettingsData d = Neu().settingsData;
        // 37.8 is stored as 37, with the fractional part dropped.
        Assert.Equal((2, 1, false, 37, 12, 0), (d.resolution, d.qualityLevel, d.fullscreen, d.masterVolume, d.musicVolume, d.soundVolume));
    }

    [Fact]
    public void TabsWechseln()
    {
        SettingsScript s = Panel;
        // Switching to the already active tab keeps it shown, and only tab 1 ends up active.
        s.SwitchPanel(2);
        s.SwitchPanel(1);
        s.SwitchPanel(1);
        GameObject[] tabs = Get<GameObject[]>(s, "tabs");
        Assert.Equal((false, true, false), (tabs[0].activeSelf, tabs[1].activeSelf, tabs[2].activeSelf));
        // The active tab's button is 0.5 grey and the others are 0.3.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), Get<Image[]>(s, "tabBtns")[1].color);
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Get<Image[]>(s, "tabBtns")[2].color);
    }

    [Fact]
    public void BuzzerTasteNeuBelegen()
    {
        SettingsScript s = Panel;
        Assert.Equal("Space", Get<TMP_Text>(s, "bindingDisplaynameText").text);
        s.StartRebinding();
        Assert.True(Shown(s, "waitingForInputObj"));
        // Pressing b ends the rebind. The button comes back, the buzz action is enabled again, and
        // the binding path is saved.
        Keyboard.Press("<Keyboard>/b");
        Assert.Equal("B", Get<TMP_Text>(s, "bindingDisplaynameText").text);
        Assert.True(Shown(s, "buttonObj"));
        Assert.False(Shown(s, "waitingForInputObj"));
        Assert.True(Get<InputActionReference>(s, "buzzAction").action.enabled);
        Assert.Contains("/b", s.settingsData.keybinds);
        // After a relaunch the new panel shows B, so the binding is read back from the file.
        Scenes.Launch(data);
        Assert.Equal("B", Get<TMP_Text>(Panel, "bindingDisplaynameText").text);
    }

    [Fact]
    public void LautstaerkeImEditorUndImSpiel()
    {
        SaveBoard("Quiz");
        Manager<MainMenue>().OpenCreateScene();
        CreateScript c = Manager<CreateScript>();
        c.OpenSettings();
        // 0.5 matches master 50 times sound 100.
        Assert.Equal(0.5f, c.GetComponent<AudioSource>().volume);
        Scenes.Launch(data);
        Panel.ChangeSoundVolume(40);
        Manager<MainMenue>().HostGame();
        SpielManager spiel = Manager<SpielManager>();
        spiel.OpenSettingsPanel();
        // These match master times channel volume: 0.5 × music 100 = 0.5, and 0.5 × sound 40 =
        // 0.2.
        Assert.Equal(0.5f, Get<AudioSource>(spiel, "audioSource").volume);
        Assert.Equal(0.2f, Get<AudioSource>(spiel, "soundSource").volume);
    }
}
