/*
 * Plays single questions with the host p[0] and two player clients, where client p[i] is player i
 * - 1 in the player rows. The tests cover opening a question, showing its text, lineup, images and
 * sounds, buzzing with right, wrong and no-penalty verdicts, estimate questions, closing a
 * question, and editing points and jokers. Each test builds one question with Frage, starts a game
 * holding it through Gestartet and acts through host or client methods. Assertions read private
 * fields by name on every peer.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FragenTests : Szene
{
    /// <summary>
    /// Player rows sit in a different holder on the host than on clients; child i is player i,
    /// played by p[i + 1].
    /// </summary>
    static PlayerItemScript Item(SpielManager _s, int _i) => Get<Transform>(_s, _s.isServer ? "playerHostItemHolder" : "playerItemHolder").GetChild(_i).GetComponent<PlayerItemScript>();
    static Color Farbe(SpielManager _s, string _name) => Get<Color>(_s, _name);
    static BoardButtonScript Zelle(SpielManager _s, int _col, int _row) => Get<System.Collections.Generic.List<System.Collections.Generic.List<BoardButtonScript>>>(_s, "boardButtonScripts")[_col][_row];
    /// <summary>
    /// The question is in category 1, index 0, worth 300, with all four media sizes zero unless a
    /// test sets them.
    /// </summary>
    static Question Frage(int _typ, params string[] _lineup) => new Question { categorie = 1, index = 0, wert = 300, type = _typ, question = "Wer?", answer = "Ich", lineup = _lineup, mediaSize = new int[4] };

    [Fact]
    public void HostOeffnetFrage()
    {
        // A golden lineup question with empty text and a 2 × 1 image, with media size 1 in the
        // first slot only.
        Question gold = Frage(2, "a", "b");
        (gold.gold, gold.question, gold.image, gold.mediaSize) = (true, "", new Texture2D(2, 1).EncodeToPNG(), new[] { 1, 0, 0, 0 });
        SpielManager[] p = Gestartet(gold);
        // A client clicking a cell opens nothing.
        p[1].QuestionClick(1, 0);
        Assert.False(Shown(p[1], "questionPanel"));
        Get<Transform>(p[0], "hostBoardHolder").GetChild(4).GetComponent<BoardButtonScript>().OnClick();
        Assert.True(Shown(p[0], "hostQuestionPanel"));
        Assert.Equal(("Kat1", "300", "Ich"), (Get<TMP_Text>(p[0], "hostCategorieTxt").text, Get<TMP_Text>(p[0], "hostWertTxt").text, Get<TMP_Text>(p[0], "hostAntwortTXT").text));
        // Gold colours the host background and empty text hides the show-text button. A lineup
        // entry not yet shown is red, and only the question-image button is offered.
        Assert.Equal(Farbe(p[0], "questionGoldenColor"), Get<Image>(p[0], "hostQuestionBackground").color);
        Assert.False(Shown(p[0], "showQuestionTextBtn"));
        Assert.Equal(Color.red, Get<Transform>(p[0], "hostLineupHolder").GetChild(1).GetComponent<TMP_Text>().color);
        Assert.Equal((true, false, false), (Shown(p[0], "showQuestionImageBtn"), Shown(p[0], "playQuestionSoundBtns"), Shown(p[0], "showAnswerImageBtn")));
    }

    [Fact]
    public void SpielerSehenFrageTextUndLineup()
    {
        SpielManager[] p = Gestartet(Frage(2, "a", "b"));
        p[0].QuestionClick(1, 0);
        p[0].ShowQuestionPanel();
        Assert.Equal((1, "Ben"), (Get<int>(p[0], "question"), Get<TMP_Text>(p[0], "selectedCallerTxt").text));
        p[0].ShowQuestionTxt();
        p[0].ShowNextLineUp();
        // After ShowNextLineUp the first entry turns black on the host, and clients see it as a.
        Assert.Equal(Color.black, Get<Transform>(p[0], "hostLineupHolder").GetChild(0).GetComponent<TMP_Text>().color);
        foreach (SpielManager s in p.Skip(1))
        {
            Assert.True(Shown(s, "questionPanel") && Get<Image>(s, "buzzer").gameObject.activeSelf);
            Assert.Equal(("Kat1", "300", "Wer?"), (Get<TMP_Text>(s, "categorieTxt").text, Get<TMP_Text>(s, "wertTxt").text, Get<TMP_Text>(s, "frageTxt").text));
            Assert.Equal(Farbe(s, "buzzerActive"), Get<Image>(s, "buzzer").color);
            Assert.Equal("a", Get<Transform>(s, "lineupHolder").GetChild(0).GetComponent<TMP_Text>().text);
        }
    }

    [Fact]
    public void BilderUndToeneAufAllenPeers()
    {
        // Widths 4 and 1 let the test tell the question image from the answer image on the client.
        Question q = Frage(0);
        (q.image, q.answerImage, q.audio, q.answerAudio) = (new Texture2D(4, 1).EncodeToPNG(), new Texture2D(1, 1).EncodeToPNG(), WavUtility.FromAudioClip(new AudioClip()), WavUtility.FromAudioClip(new AudioClip()));
        q.mediaSize = new[] { 1, 1, 1, 1 };
        SpielManager[] p = Gestartet(q);
        p[0].QuestionClick(1, 0);
        p[0].ShowQuestionPanel();
        p[0].ShowQuestionImage();
        RawImage bild = Get<RawImage>(p[1], "questionImage");
        Assert.True(bild.gameObject.activeSelf);
        Assert.Equal(4, bild.texture.width);
        p[0].ShowAnswerImage();
        Assert.Equal(1, bild.texture.width);
        p[0].HideImage();
        Assert.False(bild.gameObject.activeSelf);
        p[0].PlayQuestionSound(0);
        Assert.All(p, s => Assert.NotNull(Get<AudioSource>(s, "audioSource").playing));
        // With 2 in the custom field, PlayCustomAnswerSound leaves nothing playing on any peer.
        Get<TMP_InputField>(p[0], "customAnswerAudio").text = "2";
        p[0].PlayCustomAnswerSound();
        Assert.All(p, s => Assert.Null(Get<AudioSource>(s, "audioSource").playing));
        p[0].PlayAnswerSound(0);
        p[0].StopAudio();
        Assert.All(p, s => Assert.Null(Get<AudioSource>(s, "audioSource").playing));
    }

    [Fact]
    public void BuzzerRichtigFalschUndOhneAbzug()
    {
        SpielManager[] p = Gestartet(Frage(0));
        p[0].QuestionClick(1, 0);
        p[0].ShowQuestionPanel();
        // The first buzz wins: p[1]'s row turns pressed on every peer, p[2]'s turns deactivated,
        // and the host is asked to judge.
        p[1].Buzzer();
        p[2].Buzzer();
        Assert.True(Shown(p[0], "decideCorrectness"));
        Assert.Same(Get<AudioClip>(p[2], "buzzerSound"), Get<AudioSource>(p[2], "soundSource").playing);
        foreach (SpielManager s in p)
            Assert.Equal((Farbe(s, "buzzerPressed"), Farbe(s, "buzzerDeactive")), (Item(s, 0).background.color, Item(s, 1).background.color));
        p[0].Incorrect();
        // A wrong answer costs player 0 150, half the question's 300, and frees the other player's
        // buzzer.
        Assert.Equal("-150", Item(p[2], 0).punkte.text);
        Assert.Equal(Farbe(p[1], "buzzerDeactive"), Get<Image>(p[1], "buzzer").color);
        Assert.Equal(Farbe(p[2], "buzzerActive"), Get<Image>(p[2], "buzzer").color);
        // p[1]'s buzzer stays locked, so p[2] takes the turn, and KeinAbzug closes it without a
        // deduction, leaving player 1 at 0.
        p[1].Buzzer();
        p[2].Buzzer();
        p[0].KeinAbzug();
        Assert.Equal("0", Item(p[1], 1).punkte.text);
        // LockBuzzer toggles: the first call locks player 1's row and the second frees it again.
        Item(p[0], 1).LockBuzzer();
        Assert.Equal(Farbe(p[0], "buzzerDeactive"), Item(p[0], 1).background.color);
        Item(p[0], 1).LockBuzzer();
        // With the question counter set to 3, a correct answer gives player 1 600, twice the 300,
        // on every peer.
        Scenes.Set(p[0], "question", 3);
        p[0].ShowQuestionPanel();
        p[2].Buzzer();
        p[0].Correct();
        Assert.All(p, s => Assert.Equal(600, Get<System.Collections.Generic.List<int>>(s, "playerPunkte")[1]));
        Assert.True(Shown(p[1], "antwortObj"));
    }

    [Fact]
    public void SchaetzfrageMitEingabenUndPunkten()
    {
        SpielManager[] p = Gestartet(Frage(1));
        p[0].QuestionClick(1, 0);
        p[0].ShowQuestionPanel();
        Assert.True(Get<TMP_InputField>(p[1], "inputField").gameObject.activeSelf);
        // On an estimate question the buzzer brings up no verdict. A typed answer reaches the host
        // on change and the other client after EndQuestion.
        p[1].Buzzer();
        Assert.False(Shown(p[0], "decideCorrectness"));
        Get<TMP_InputField>(p[1], "inputField").text = "42";
        p[1].ChangeTextFieldInput();
        Assert.Equal("42", Item(p[0], 0).schaetzAntwort.text);
        p[0].EndQuestion();
        Assert.Equal("42", Item(p[2], 0).schaetzAntwort.text);
        Assert.True(Item(p[2], 1).givePointsBtn.activeSelf);
        // Giving points credits player 0 with the question's 300.
        Item(p[0], 0).GivePoints();
        Assert.Equal("300", Item(p[2], 0).punkte.text);
    }

    [Fact]
    public void FrageSchliessenGrautZelleAufAllenPeers()
    {
        SpielManager[] p = Gestartet(Frage(0));
        // With the counter at 2, closing shows the double marker on every peer and greys the cell
        // everywhere.
        Scenes.Set(p[0], "question", 2);
        p[0].QuestionClick(1, 0);
        p[0].ShowQuestionPanel();
        p[0].EndQuestion();
        p[0].CloseQuestion();
        Assert.True(Shown(p[0], "hostBoardPanel") && Shown(p[0], "hostDoubleImage"));
        foreach (SpielManager s in p)
            Assert.Equal(Farbe(s, "questionInactiveColor"), Zelle(s, 1, 0).background.color);
        Assert.All(p.Skip(1), s => Assert.True(Shown(s, "boardPanel") && !Shown(s, "questionPanel") && Shown(s, "doubleImage")));
    }

    [Fact]
    public void PunkteJokerUndZufallsrufer()
    {
        SpielManager[] p = Gestartet();
        // Host edits reach the clients: 250 points for player 1, a count of 0 for joker 2 hides
        // it, and 3 for joker 1 shows 3x.
        Item(p[0], 1).punkteInput.text = "250";
        Item(p[0], 1).InputChanged();
        Item(p[0], 0).hostJokerAnz[2].text = "0";
        Item(p[0], 0).JokerInputChanged(2);
        Item(p[0], 0).hostJokerAnz[1].text = "3";
        Item(p[0], 0).JokerInputChanged(1);
        PlayerItemScript anna = Item(p[2], 0);
        Assert.Equal(("250", false, "3x", true), (Item(p[2], 1).punkte.text, anna.joker[2].activeSelf, anna.jokerAnz[1].text, anna.joker[1].activeSelf));
        // The random caller is one of the two players.
        p[0].SelectRandomCaller();
        Assert.Contains(Get<TMP_Text>(p[0], "selectedCallerTxt").text, new[] { "Anna", "Ben" });
    }
}
