/*
 * Exercises the duel round on three peers, with the host first. The constructor saves a board
 * holding one duel whose question has three phrases, starts a game with three players and opens
 * the duel window on the host, so every test begins there. Tests act through the host's methods
 * and read private fields by name with Get. They then check that the other peers show the same
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DuellTests : Szene
{
    readonly SpielManager[] p;
    readonly SpielManager host;

    public DuellTests()
    {
        SaveBoard("Quiz", _duel: new Duel { collum = 1, row = 1, question = "Farben?", phrases = new[] { "Rot", "Gruen", "Blau" } });
        p = Starte(Spiel("Anna", "Ben", "Cem"));
        host = p[0];
        host.DuelClick();
    }

    T Kind<T>(SpielManager _s, string _holder, int _i) => Get<Transform>(_s, _holder).GetChild(_i).GetComponent<T>();
    Color Farbe(string _name) => Get<Color>(host, _name);

    /// <summary>
    /// Picks the only duel and the first two listed players, fills in the stake and starts. The
    /// stake defaults to 100, which the point checks below rely on.
    /// </summary>
    void Starten(string _einsatz = "100")
    {
        Kind<DuelItemScript>(host, "duelHolder", 0).ChooseDuel();
        Kind<PlayerDuellItemScript>(host, "playerDuelHolder", 0).ChoosePlayer();
        Kind<PlayerDuellItemScript>(host, "playerDuelHolder", 1).ChoosePlayer();
        Get<TMP_InputField>(host, "duelEinsatzInput").text = _einsatz;
        host.StartDuel();
    }

    [Fact]
    public void DuellUndSpielerWaehlen()
    {
        Assert.Equal("Kat1: 200", Kind<DuelItemScript>(host, "duelHolder", 0).duellName.text);
        Assert.Equal("Ben", Kind<PlayerDuellItemScript>(host, "playerDuelHolder", 1).playerName.text);
        Kind<DuelItemScript>(host, "duelHolder", 0).ChooseDuel();
        Assert.Equal("Kat1: 200", Get<TMP_Text>(host, "duelNameTxt").text);
        // Choosing an already chosen player changes nothing, and only two are kept. After 0, 0, 1,
        // 1 the list is [0, 1], and choosing 2 then drops the oldest, giving [1, 2].
        host.SelectDuelPlayer(0);
        host.SelectDuelPlayer(0);
        host.SelectDuelPlayer(1);
        host.SelectDuelPlayer(1);
        Assert.Equal(new[] { 0, 1 }, Get<List<int>>(host, "choosenDuelPlayers"));
        host.SelectDuelPlayer(2);
        Assert.Equal(new[] { 1, 2 }, Get<List<int>>(host, "choosenDuelPlayers"));

        //Erneut geoeffnet: jede Liste einmal, keine alte Auswahl
        host.CloseDuel();
        host.DuelClick();
        World.EndFrame();
        Assert.Equal((1, 3, 0), (Get<Transform>(host, "duelHolder").childCount, Get<Transform>(host, "playerDuelHolder").childCount, Get<Transform>(host, "playerDuelSelectedHolder").childCount));
    }

    [Fact]
    public void DuellStartetNurVollstaendig()
    {
        // Three starts must be refused: with no duel, with only one player, and with a stake of 0.
        // In each case neither the host play panel nor any client duel panel may appear.
        host.StartDuel();
        Kind<DuelItemScript>(host, "duelHolder", 0).ChooseDuel();
        host.SelectDuelPlayer(0);
        Get<TMP_InputField>(host, "duelEinsatzInput").text = "100";
        host.StartDuel();
        Starten("0");
        Assert.False(Shown(host, "hostDuelPlayPanel") || Shown(p[1], "duelPanel"));
        Starten();
        Assert.True(Shown(host, "hostDuelPlayPanel") && Shown(host, "selectStarterButtonLinks"));
        Assert.False(Shown(host, "closeDuelBtn"));
        Assert.Equal(("Farben?", 3, "Anna", "Ben"), (Get<TMP_Text>(host, "hostDuelQuestion").text, Get<Transform>(host, "hostDuelAnswerHolder").childCount, Get<TMP_Text>(host, "hostDuelPlayerLinksTxt").text, Get<TMP_Text>(host, "hostDuelPlayerRechtsTxt").text));
        Assert.Equal("Blau", Kind<DuelAntwortItemScript>(host, "hostDuelAnswerHolder", 2).antwortText.text);
        foreach (SpielManager s in p.Skip(1))
        {
            Assert.True(Shown(s, "duelPanel"));
            // Clients see the question and the right-hand player, with all three answer slots
            // present but empty until revealed.
            Assert.Equal(("Farben?", "Ben", 3, ""), (Get<TMP_Text>(s, "duelQuestion").text, Get<TMP_Text>(s, "duelPlayerRechtsTxt").text, Get<Transform>(s, "duelAnswerHolder").childCount, Kind<TMP_Text>(s, "duelAnswerHolder", 0).text));
        }
    }

    [Fact]
    public void AufdeckenWechseltDenZug()
    {
        Starten();
        host.SelectStarter(true);
        Assert.All(p.Skip(1), s => Assert.Equal(Farbe("buzzerPressed"), Get<Image>(s, "duelPlayerLinks").color));
        Assert.Equal(Farbe("buzzerPressed"), Get<Image>(host, "hostDuelPlayerLinks").color);
        // Revealing answer 1 hides its button, plays the correct sound on every peer and hands the
        // turn to the right-hand player.
        Kind<DuelAntwortItemScript>(host, "hostDuelAnswerHolder", 1).Reveal();
        Assert.False(Get<GameObject>(Kind<DuelAntwortItemScript>(host, "hostDuelAnswerHolder", 1), "button").activeSelf);
        foreach (SpielManager s in p)
        {
            Assert.Same(Get<AudioClip>(s, "correctSound"), Get<AudioSource>(s, "soundSource").playing);
            Assert.Equal(Farbe("buzzerPressed"), Get<Image>(s, s.isServer ? "hostDuelPlayerRechts" : "duelPlayerRechts").color);
        }
        Assert.Equal("Gruen", Kind<TMP_Text>(p[2], "duelAnswerHolder", 1).text);
    }

    [Fact]
    public void FalscheAntwortUnentschiedenUndSchliessen()
    {
        Starten();
        host.SelectStarter(false);
        // false lets the right-hand player start, so the wrong answer moves the stake of 100: left
        // +100, right -100, and the third player is untouched.
        host.WrongAnswerDuel();
        Assert.All(p, s => Assert.Equal(new[] { 100, -100, 0 }, Get<List<int>>(s, "playerPunkte")));
        Assert.True(Shown(host, "closeDuelBtn"));
        host.RevealAnswer(0);
        Assert.Equal(Farbe("buzzerPressed"), Get<Image>(p[1], "duelPlayerLinks").color);
        // A draw then adds half the stake, 50, to each duelist: 100 + 50 = 150 and -100 + 50 =
        // -50.
        host.DrawDuel();
        Assert.All(p, s => Assert.Equal(new[] { 150, -50, 0 }, Get<List<int>>(s, "playerPunkte")));
        host.CloseDuel();
        Assert.True(Shown(host, "hostBoardPanel") && !Shown(host, "hostDuelPanel"));
    }
}
