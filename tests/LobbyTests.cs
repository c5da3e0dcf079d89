/*
 * Drives a host and joining clients through the lobby using the shared Szene helpers, then checks
 * what every peer sees: the name list, player IDs, whether each player has the chosen board, grid
 * spacing, and the switch to the game panels. The tests index the arrays from Spiel and Peers with
 * the host at 0 and clients after it in joining order. Each test first saves boards into the
 * per-test data folder, because lobby lists and start checks read them from there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AnotherFileBrowser.Windows;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : Szene
{
    /// <summary>
    /// Reads the shown name of each PlayerItemScript child in child order, so the asserts check
    /// both the names and their display order.
    /// </summary>
    static string[] Namen(Transform _holder) => Enumerable.Range(0, _holder.childCount).Select(i => _holder.GetChild(i).GetComponent<PlayerItemScript>().nameText.text).ToArray();

    [Fact]
    public void SpielerTretenBei()
    {
        SaveBoard("Quiz");
        SaveBoard("Offen", _finished: false);
        SpielManager[] p = Spiel("Anna", "Ben");
        // Only one board item is expected although two boards were saved: 'Offen' was saved
        // unfinished and is not offered.
        Assert.Equal(1, Get<Transform>(p[0], "boardItemHolder").childCount);
        Assert.True(Shown(p[0], "hostLobbyUI"));
        // Once a client has submitted a name, it sees neither the host controls nor the name
        // input.
        Assert.False(Shown(p[1], "hostLobbyUI") || Shown(p[1], "nameInputFeld"));
        foreach (SpielManager s in p)
        {
            Assert.Equal(new[] { "Anna", "Ben" }, Get<List<string>>(s, "playerNames"));
            Assert.Equal(new[] { "Anna", "Ben" }, Namen(Get<Transform>(s, "playerLobbyItemHolder")));
        }
        // The first named client gets ID 0. The host has no entry in playerNames.
        Assert.Equal((0, 1), (Get<int>(p[1], "playerID"), Get<int>(p[2], "playerID")));
    }

    [Fact]
    public void SpaeterBenannterSpielerZaehltJedenNamenEinmal()
    {
        SaveBoard("Quiz");
        Manager<MainMenue>().HostGame();
        NetworkManager netz = GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<NetworkManager>();
        // Both clients connect before either one names itself, so joining order and naming order
        // can differ below.
        netz.StartClient();
        netz.StartClient();
        SpielManager[] p = Peers();
        (Get<TMP_InputField>(p[2], "nameInput").text, Get<TMP_InputField>(p[1], "nameInput").text) = ("Ben", "Anna");
        // Ben submits first, so every peer is expected to list Ben then Anna, each name once.
        p[2].SubmitName();
        p[1].SubmitName();
        // Lets the frame end before the lists are compared.
        World.EndFrame();
        foreach (SpielManager s in p)
        {
            Assert.Equal(new[] { "Ben", "Anna" }, Get<List<string>>(s, "playerNames"));
            Assert.Equal(new[] { "Ben", "Anna" }, Namen(Get<Transform>(s, "playerLobbyItemHolder")));
        }
        // Anna connected first but named herself second, so her ID is 1: IDs follow naming order,
        // not connection order.
        Assert.Equal(1, Get<int>(p[1], "playerID"));
    }

    [Fact]
    public void EinspaltigesBrettHatKeinenAbstand()
    {
        // A 1x1 board has a single column, and both the host grid and the player grid are expected
        // to have zero horizontal spacing.
        SaveBoard("Quiz", 1, 1);
        SpielManager[] p = Starte(Spiel("Anna"));
        Assert.Equal((0f, 0f), (Get<Transform>(p[0], "hostBoardHolder").GetComponent<GridLayoutGroup>().spacing.x, Get<Transform>(p[1], "playerBoardHolder").GetComponent<GridLayoutGroup>().spacing.x));
    }

    [Fact]
    public void BrettWahlZeigtObSpielerEsHaben()
    {
        SaveBoard("Quiz");
        SpielManager[] p = Spiel("Anna", "Ben");
        // Edit selects the listed board. 'Quiz' exists in the data folder, so Anna's lobby text
        // shows it in white.
        Get<Transform>(p[0], "boardItemHolder").GetChild(0).GetComponent<BoardItemScript>().Edit();
        TMP_Text anna = Get<TMP_Text>(p[1], "playerLobbyText");
        Assert.Equal(("Quiz", Color.white), (anna.text, anna.color));
        // A name with no matching board folder turns Anna's text red.
        p[0].BoardClick("../x");
        Assert.Equal(Color.red, anna.color);
        p[0].BoardClick("Neu");
        Assert.Equal(("Neu", Color.red), (Get<TMP_Text>(p[2], "playerLobbyText").text, anna.color));
        // 'Neu' is saved and then moved out of Boards, so it only reaches Boards again through
        // Anna's upload of the queued folder, after which her text turns white.
        SaveBoard("Neu");
        Directory.Move(data + "/Boards/Neu", data + "/Neu");
        FileBrowser.choices.Enqueue(data + "/Neu");
        p[1].UploadBoard();
        Assert.Equal(Color.white, anna.color);
    }

    [Fact]
    public void SpielStartet()
    {
        SaveBoard("Quiz", 3, 2);
        SpielManager[] p = Spiel("Anna", "Ben");
        // Starting before any board is chosen leaves the player panel hidden.
        p[0].StartGame();
        Assert.False(Shown(p[1], "playerPanel"));
        p[0].BoardClick("Quiz");
        TMP_InputField[] joker = Get<TMP_InputField[]>(p[0], "jokerInputs");
        (joker[0].text, joker[1].text, joker[2].text) = ("-2", "0", "1");
        p[0].StartGame();
        Assert.True(Shown(p[0], "hostPanel"));
        // A 3x2 board gives 9 children in the host grid, and each player grid has the same count.
        Assert.Equal(9, Get<Transform>(p[0], "hostBoardHolder").childCount);
        // Child 2 shows 200, the value SaveBoard gives to row index 1.
        Assert.Equal("200", Get<Transform>(p[0], "hostBoardHolder").GetChild(2).GetComponent<BoardButtonScript>().wertTxt.text);
        // Child 1 of the host's player list is Ben, the second player to join.
        PlayerItemScript hostItem = Get<Transform>(p[0], "playerHostItemHolder").GetChild(1).GetComponent<PlayerItemScript>();
        Assert.Equal(("Ben", "2", "0"), (hostItem.nameText.text, hostItem.hostJokerAnz[0].text, hostItem.hostJokerAnz[1].text));
        foreach (SpielManager s in p.Skip(1))
        {
            Assert.True(Shown(s, "playerPanel"));
            Assert.Equal(9, Get<Transform>(s, "playerBoardHolder").childCount);
            PlayerItemScript item = Get<Transform>(s, "playerItemHolder").GetChild(0).GetComponent<PlayerItemScript>();
            Assert.Equal(("Anna", "2x", true, false), (item.nameText.text, item.jokerAnz[0].text, item.joker[0].activeSelf, item.joker[1].activeSelf));
        }
        // After a successful start, no peer still shows its loading screen.
        Assert.All(p, s => Assert.False(Shown(s, "loadingScreen")));
    }

    [Fact]
    public void FehlendesBrettUndSpaeterSpielerFuehrenZumMenue()
    {
        SaveBoard("Quiz");
        SpielManager[] p = Spiel("Anna");
        p[0].BoardClick("Quiz");
        foreach (TMP_InputField joker in Get<TMP_InputField[]>(p[0], "jokerInputs")) joker.text = "1";
        // The chosen board is deleted after selection, so StartGame finds it missing.
        Directory.Delete(data + "/Boards/Quiz", true);
        // Clears the recorded scene loads so that only those caused by StartGame are compared.
        SceneManager.requests.Clear();
        p[0].StartGame();
        // Two loads of scene 0 are expected, one for the host and one for Anna, and neither game
        // panel is left shown.
        Assert.Equal(new[] { 0, 0 }, SceneManager.requests);
        Assert.False(Shown(p[0], "hostPanel") || Shown(p[1], "playerPanel"));

        SceneManager.requests.Clear();
        // A client connecting after this is expected to load scene 1 and then scene 0, which also
        // ends in the menu.
        GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<Mirror.NetworkManager>().StartClient();
        Assert.Equal(new[] { 1, 0 }, SceneManager.requests);
    }
}
