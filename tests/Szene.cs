// Gemeinsame Hilfen: frische Welt und Datenordner pro Test, Szenen wie im Beispiel gebaut
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Szene : IDisposable
{
    /// <summary>
    /// Each instance gets its own new temporary folder, and xUnit creates one instance per test, so
    /// saved boards and settings do not carry over between tests.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory("quiz").FullName;

    protected Szene()
    {
        // The German culture makes decimal output use a comma, which the settings tests expect.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Builds the menu on this data folder before each test body runs.
        Scenes.Launch(data);
    }

    public void Dispose()
    {
        // Resets the shared world before deleting the folder. Test parallelization is turned off
        // at assembly level so tests do not run against that world at the same time.
        World.Reset();
        Directory.Delete(data, true);
    }

    /// <summary>
    /// Reads a member of the given object by its name, through Scenes.Get.
    /// </summary>
    protected static T Get<T>(object _o, string _name) => Scenes.Get<T>(_o, _name);
    protected static bool Shown(object _o, string _name) => Get<GameObject>(_o, _name).activeSelf;
    /// <summary>
    /// Returns the first object tagged Manager. Where several peers exist, tests use Peers instead.
    /// </summary>
    protected static T Manager<T>() => GameObject.FindGameObjectWithTag("Manager").GetComponent<T>();

    //Speichert ein Brett mit Fragen ueber BoardSaver, jede Frage (Wert (Zeile+1)*100) bereit
    protected static Board SaveBoard(string _name, int _cols = 2, int _rows = 2, bool _finished = true, Duel _duel = null)
    {
        // There is one ready flag per question slot, and duels is 1 only when a duel is passed.
        Board board = new Board { boardName = _name, categorieNames = new string[_cols], rows = _rows, finished = _finished, ready = new bool[_cols * _rows], strafeMultiplier = 0.5f, doubleForLast = 1, duels = _duel == null ? 0 : 1 };
        for (int i = 0; i < _cols; i++) board.categorieNames[i] = "Kat" + i;
        BoardSaver.SaveBoard(board);
        if (_duel != null) BoardSaver.SaveDuel(_duel);
        // Values are (row+1)*100 and texts hold the column and row, so a 2x2 board holds F00 at
        // 100, F01 at 200, F10 at 100 and F11 at 200.
        for (int i = 0; i < _cols; i++)
            for (int j = 0; j < _rows; j++)
                BoardSaver.SaveQuestion(new Question { categorie = i, index = j, wert = (j + 1) * 100, question = "F" + i + j, answer = "A" + i + j, ready = _finished, mediaSize = new int[4] });
        return board;
    }

    /// <summary>
    /// Tests treat index 0 as the host and the last entry as the client that joined most recently.
    /// </summary>
    protected static SpielManager[] Peers() => GameObject.FindGameObjectsWithTag("Manager").Select(m => m.GetComponent<SpielManager>()).ToArray();

    //Der Quizmaster hostet, die Spieler treten nacheinander bei
    protected static SpielManager[] Spiel(params string[] _spieler)
    {
        Manager<MainMenue>().HostGame();
        foreach (string name in _spieler)
        {
            GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<NetworkManager>().StartClient();
            // The name goes to the last peer, the client that has just connected.
            Get<TMP_InputField>(Peers()[^1], "nameInput").text = name;
            Peers()[^1].SubmitName();
        }
        return Peers();
    }

    //Anna und Ben spielen auf dem 2x2-Brett Quiz mit diesen Fragen, das Spiel ist gestartet
    protected SpielManager[] Gestartet(params Question[] _fragen)
    {
        // Keeps an existing Quiz board, then saves the given questions into it.
        if (!Directory.Exists(data + "/Boards/Quiz")) SaveBoard("Quiz");
        foreach (Question q in _fragen) BoardSaver.SaveQuestion(q);
        return Starte(Spiel("Anna", "Ben"));
    }

    protected static SpielManager[] Starte(SpielManager[] p)
    {
        p[0].BoardClick("Quiz");
        // Every joker count is set to 1 before the game starts.
        foreach (TMP_InputField joker in Get<TMP_InputField[]>(p[0], "jokerInputs")) joker.text = "1";
        p[0].StartGame();
        return p;
    }
}
