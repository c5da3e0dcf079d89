/*
 * Tests the main menu against the Steam and network layer. Hosting creates a Steam lobby and loads
 * the game scene, the join panel lists only lobbies whose host is a friend, joining works both
 * from the list and from an invite callback, and boards can be imported from a chosen folder.
 * OffeneLobby registers open lobbies in SteamMatchmaking, filled with the data keys the menu
 * reads.
 */
using System.IO;
using System.Linq;
using AnotherFileBrowser.Windows;
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenueTests : Szene
{
    static NetworkManager Netz => GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<NetworkManager>();

    static Lobby OffeneLobby(string _host, bool _freund)
    {
        // 4 is the lobby's member limit.
        Lobby l = SteamMatchmaking.AddLobby(4);
        // A null host leaves hostName unset, and the lobby name becomes just "'s Lobby".
        if (_host != null) l.data["hostName"] = _host;
        l.data["name"] = _host + "'s Lobby";
        l.data["HostAddress"] = "7656" + l.id;
        // Friend IDs start at 9 and grow with the list size, so each added friend gets a distinct
        // ID.
        if (_freund) SteamFriends.friends.Add((new CSteamID((ulong)SteamFriends.friends.Count + 9), _host));
        return l;
    }

    [Fact]
    public void SpielHostenNurMitFertigemBrett()
    {
        MainMenue menu = Manager<MainMenue>();
        SaveBoard("Offen", _finished: false);
        // With only an unfinished board, hosting does nothing: there is no loading screen and no
        // lobby.
        menu.HostGame();
        Assert.False(Shown(menu, "loadingScreen"));
        Assert.Empty(SteamMatchmaking.lobbies);

        SaveBoard("Fertig");
        menu.HostGame();
        Assert.True(Shown(menu, "loadingScreen"));
        Lobby l = SteamMatchmaking.lobbies.Single();
        // The lobby size follows the network manager's connection limit.
        Assert.Equal(Netz.maxConnections, l.maxMembers);
        Assert.Equal(("76561190000000001", "Quizmaster's Lobby", "Quizmaster"), (l.data["HostAddress"], l.data["name"], l.data["hostName"]));
        Assert.Equal(l.id.m_SteamID, SteamLobby.Instance.CurrentLobbyID);
        // Hosting loads scene 0 and then scene 1, and the manager found there is the server.
        Assert.Equal(new[] { 0, 1 }, SceneManager.requests);
        SpielManager spiel = Manager<SpielManager>();
        Assert.True(spiel.isServer && Shown(spiel, "hostLobbyUI"));
        Assert.Equal(1, Get<Transform>(spiel, "boardItemHolder").childCount);
    }

    [Fact]
    public void FreundesLobbiesWerdenGelistet()
    {
        MainMenue menu = Manager<MainMenue>();
        OffeneLobby("Fremder", false);
        // Neither a stranger's lobby nor one without a host name is listed, so the join panel
        // reports that no friend lobbies were found.
        OffeneLobby(null, false);
        menu.OpenLobbies();
        Assert.True(Shown(menu, "joinPanel"));
        Assert.Equal("No Friend Lobbies found...", Get<TMP_Text>(menu, "joinLoading").text);
        OffeneLobby("Anna", true);
        OffeneLobby("Ben", true);
        menu.OpenLobbies();
        // The list is checked only after the frame ends.
        World.EndFrame();
        Transform liste = Get<Transform>(menu, "lobbyContainer");
        Assert.Equal(new[] { "Anna's Lobby", "Ben's Lobby" }, Enumerable.Range(0, liste.childCount).Select(i => liste.GetChild(i).GetComponent<LobbyItemScript>().nameText.text));
        Assert.Equal("", Get<TMP_Text>(menu, "joinLoading").text);
        menu.CloseLobbyWindow();
        Assert.False(Shown(menu, "joinPanel"));
    }

    [Fact]
    public void LobbyBeitretenUeberListeOderEinladung()
    {
        MainMenue menu = Manager<MainMenue>();
        Lobby anna = OffeneLobby("Anna", true);
        menu.OpenLobbies();
        // Joining from the list stores the lobby ID, takes its HostAddress as the network address,
        // and loads scene 1 as a client.
        Get<Transform>(menu, "lobbyContainer").GetChild(0).GetComponent<LobbyItemScript>().JoinLobby();
        Assert.True(Shown(menu, "loadingScreen"));
        Assert.Equal(anna.id.m_SteamID, SteamLobby.Instance.CurrentLobbyID);
        Assert.Equal(anna.data["HostAddress"], Netz.networkAddress);
        Assert.Equal(1, SceneManager.requests[^1]);
        Assert.False(Manager<SpielManager>().isServer);

        // Relaunches into the menu on the same data folder before testing the invite path.
        Scenes.Launch(data);
        Lobby ben = OffeneLobby("Ben", true);
        // Posting the join-request callback joins Ben's lobby the way an invite would.
        Callback<GameLobbyJoinRequested_t>.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = ben.id });
        Assert.Equal(ben.id.m_SteamID, SteamLobby.Instance.CurrentLobbyID);
        Assert.Equal(ben.data["HostAddress"], Netz.networkAddress);
    }

    [Fact]
    public void BrettImportieren()
    {
        SaveBoard("Import");
        Directory.Move(data + "/Boards/Import", data + "/Import");
        MainMenue menu = Manager<MainMenue>();
        // With no queued choice the upload does nothing, and choosing the data folder itself
        // imports no board either.
        menu.UploadBoard();
        FileBrowser.choices.Enqueue(data);
        menu.UploadBoard();
        Assert.Empty(Directory.GetDirectories(data + "/Boards"));
        // The moved folder imports with all four question files of the default 2x2 board.
        FileBrowser.choices.Enqueue(data + "/Import");
        menu.UploadBoard();
        Assert.Equal(4, Directory.GetFiles(data + "/Boards/Import/Questions").Length);
    }
}
