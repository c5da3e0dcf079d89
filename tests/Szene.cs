// Gemeinsame Hilfen: frische Welt und Datenordner pro Test, Szenen wie im Beispiel gebaut
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Szene : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("quiz").FullName;

    protected Szene()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Scenes.Launch(data);
    }

    public void Dispose()
    {
        World.Reset();
        Directory.Delete(data, true);
    }

    protected static T Get<T>(object _o, string _name) => Scenes.Get<T>(_o, _name);
    protected static bool Shown(object _o, string _name) => Get<GameObject>(_o, _name).activeSelf;
    protected static T Manager<T>() => GameObject.FindGameObjectWithTag("Manager").GetComponent<T>();

    //Speichert ein Brett mit Fragen ueber BoardSaver, jede Frage (Wert (Zeile+1)*100) bereit
    protected static Board SaveBoard(string _name, int _cols = 2, int _rows = 2, bool _finished = true)
    {
        Board board = new Board { boardName = _name, categorieNames = new string[_cols], rows = _rows, finished = _finished, ready = new bool[_cols * _rows], strafeMultiplier = 0.5f, doubleForLast = 1 };
        for (int i = 0; i < _cols; i++) board.categorieNames[i] = "Kat" + i;
        BoardSaver.SaveBoard(board);
        for (int i = 0; i < _cols; i++)
            for (int j = 0; j < _rows; j++)
                BoardSaver.SaveQuestion(new Question { categorie = i, index = j, wert = (j + 1) * 100, question = "F" + i + j, answer = "A" + i + j, ready = _finished, mediaSize = new int[4] });
        return board;
    }
}
