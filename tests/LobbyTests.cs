using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

public class LobbyTests : Szene
{
    [Fact]
    public void SpielerTretenBei()
    {
        SaveBoard("Quiz");
        Manager<MainMenue>().HostGame();
        NetworkManager net = GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<NetworkManager>();
        net.StartClient();
        SpielManager[] peers = GameObject.FindGameObjectsWithTag("Manager").Select(m => m.GetComponent<SpielManager>()).ToArray();
        Get<TMP_InputField>(peers[1], "nameInput").text = "Anna";
        peers[1].SubmitName();
        net.StartClient();
        peers = GameObject.FindGameObjectsWithTag("Manager").Select(m => m.GetComponent<SpielManager>()).ToArray();
        Get<TMP_InputField>(peers[2], "nameInput").text = "Ben";
        peers[2].SubmitName();
        foreach (SpielManager p in peers) Assert.Equal(new[] { "Anna", "Ben" }, Get<System.Collections.Generic.List<string>>(p, "playerNames"));
        Assert.Equal(1, Get<int>(peers[2], "playerID"));
    }
}
