/*
 * Checks what a fresh launch shows: the Boards folder and version text, the editor scene with its
 * board list, and the settings screen opening and closing.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : Szene
{
    [Fact]
    public void MenueStartetMitBoardsOrdnerUndVersion()
    {
        Assert.True(Directory.Exists(data + "/Boards"));
        Assert.Equal("Version: 1.0.0", Get<TMP_Text>(Manager<MainMenue>(), "versionTXT").text);
    }

    [Fact]
    public void EditorZeigtBoardListe()
    {
        SaveBoard("Quiz");
        Manager<MainMenue>().OpenCreateScene();
        // Opening the editor requests scene 2, and its list shows the single saved board.
        Assert.Equal(2, SceneManager.requests[^1]);
        Assert.Equal(1, Get<Transform>(Manager<CreateScript>(), "boardItemHolder").childCount);
    }

    [Fact]
    public void SettingsOeffnenUndSchliessen()
    {
        MainMenue menu = Manager<MainMenue>();
        menu.OpenSettings();
        Assert.True(Shown(menu, "settingsScreen"));
        Get<GameObject>(menu, "settingsScreen").GetComponent<SettingsScript>().CloseSettings();
        Assert.False(Shown(menu, "settingsScreen"));
    }
}
