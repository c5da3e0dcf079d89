/*
 * Drives the board editor opened from the main menu: the list of saved boards, creating a board,
 * renaming a category, editing questions and their type, board settings, going back and importing.
 * Boards are written under data/Boards/<name>, either by the SaveBoard helper or by the editor.
 * BoardSaver reads them back to prove what was stored. Red marks unfinished boards and cells,
 * green marks finished ones, and the helpers below reach the editor's private holders and cell
 * grid by field name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AnotherFileBrowser.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorTests : Szene
{
    /// <summary>
    /// Assert.Equal compares these exactly, so they must match the editor's colours component for
    /// component.
    /// </summary>
    static readonly Color rot = new Color(0.8f, 0.2f, 0.2f), gruen = new Color(0.15f, 0.6f, 0.15f);

    CreateScript Editor()
    {
        Manager<MainMenue>().OpenCreateScene();
        return Manager<CreateScript>();
    }

    static Transform[] Items(CreateScript _c, string _holder) => Enumerable.Range(0, Get<Transform>(_c, _holder).childCount).Select(Get<Transform>(_c, _holder).GetChild).ToArray();
    static Color Farbe(Transform _item) => Get<Image>(_item.GetComponent<BoardItemScript>(), "background").color;
    static BoardButtonScript Zelle(CreateScript _c, int _col, int _row) => Get<List<List<BoardButtonScript>>>(_c, "boardButtonScripts")[_col][_row];

    static void Eingabe(CreateScript _c, string _feld, string _text) => Get<TMP_InputField>(_c, _feld).text = _text;

    [Fact]
    public void ListeZeigtFertigGruenUnfertigRotUndUeberspringtDefekte()
    {
        SaveBoard("Fertig");
        SaveBoard("Offen", _finished: false);
        // This folder has no board data and the list skips it, so only two items appear. Ordering
        // by name puts the finished board first.
        Directory.CreateDirectory(data + "/Boards/Kaputt");
        Transform[] items = Items(Editor(), "boardItemHolder");
        Assert.Equal(2, items.Length);
        Assert.Equal(new[] { gruen, rot }, items.OrderBy(i => Get<TMP_Text>(i.GetComponent<BoardItemScript>(), "boardNameTxt").text).Select(Farbe));
    }

    [Fact]
    public void NeuesBrettWirdGespeichertUndAngezeigt()
    {
        CreateScript c = Editor();
        c.NewBoard();
        Assert.True(Shown(c, "standardSettingsPanel"));
        // Defaults are an empty name, 5 columns, 5 rows, a penalty factor written with a decimal
        // comma, and 5 for the last-question setting.
        Assert.Equal(new[] { "", "5", "5", "0,5", "5" }, new[] { "nameInput", "collumsInput", "rowsInput", "strafeMultiplierInput", "doubleForLastInput" }.Select(f => Get<TMP_InputField>(c, f).text));
        Eingabe(c, "nameInput", "Neu");
        c.SaveBoard();
        Board b = BoardSaver.LoadBoard(data + "/Boards/Neu");
        // The field's 0,5 comes back as 0.5, so the comma is read as the decimal separator.
        Assert.Equal(0.5f, b.strafeMultiplier);
        Assert.Equal(400, BoardSaver.LoadQuestion("Q-4-2").wert);
        // 5 category headers plus 5 × 5 question cells give 30 children.
        Assert.Equal(30, Get<Transform>(c, "boardHolder").childCount);
        Assert.All(Get<List<HeaderButtonScript>>(c, "headerButtonScripts"), h => Assert.Equal("Empty Category", h.nameText.text));
        Assert.Equal(rot, Zelle(c, 4, 4).background.color);
        GridLayoutGroup grid = Get<Transform>(c, "boardHolder").GetComponent<GridLayoutGroup>();
        Assert.Equal(300f, grid.cellSize.x, 3);
        Assert.Equal(14.615f, grid.spacing.y, 3);
        Assert.True(Shown(c, "boardPanel"));
    }

    [Theory]
    [InlineData("0", "5", "X")]
    [InlineData("5", "0", "X")]
    [InlineData("5", "5", "Da")]
    public void UngueltigesNeuesBrettBleibtUngespeichert(string _cols, string _rows, string _name)
    {
        SaveBoard("Da");
        CreateScript c = Editor();
        c.NewBoard();
        Eingabe(c, "nameInput", _name);
        Eingabe(c, "collumsInput", _cols);
        Eingabe(c, "rowsInput", _rows);
        // Each case must save nothing and leave the existing board alone: zero columns, zero rows,
        // or a name already taken. Da keeps its 2 rows instead of being replaced by a 5 × 5 board.
        c.SaveBoard();
        Assert.False(Directory.Exists(data + "/Boards/X"));
        Assert.Equal(2, BoardSaver.LoadBoard(data + "/Boards/Da").rows);
        Assert.True(Shown(c, "standardSettingsPanel"));
    }

    [Fact]
    public void BrettOeffnenUndKategorieUmbenennen()
    {
        SaveBoard("Quiz", _finished: false);
        CreateScript c = Editor();
        // An unfinished board opens with red cells; the cell at column 1, row 1 shows 200.
        Items(c, "boardItemHolder")[0].GetComponent<BoardItemScript>().Edit();
        Assert.Equal("200", Zelle(c, 1, 1).wertTxt.text);
        Assert.Equal(rot, Zelle(c, 1, 1).background.color);
        HeaderButtonScript kopf = Get<List<HeaderButtonScript>>(c, "headerButtonScripts")[1];
        Assert.Equal("Kat1", kopf.nameText.text);
        kopf.OnClick();
        Assert.True(Shown(c, "categorieNamePanel"));
        Eingabe(c, "categorieNameInput", "Musik");
        // The new category name is written to the saved board at once, without a separate save.
        c.ChangeCatgorieName();
        Assert.Equal("Musik", kopf.nameText.text);
        Assert.Equal("Musik", BoardSaver.LoadBoard(data + "/Boards/Quiz").categorieNames[1]);

        //Eine Spalte: kein Abstand statt Division durch 0
        SaveBoard("Schmal", 1, 2);
        c.BoardClick("Schmal");
        Assert.Equal(0f, Get<Transform>(c, "boardHolder").GetComponent<GridLayoutGroup>().spacing.x);
    }

    [Fact]
    public void FrageBearbeitenMachtBrettFertigUndWiederUnfertig()
    {
        // One column, one row and unfinished, so the single question decides whether the board
        // counts as finished.
        SaveBoard("Quiz", 1, 1, false);
        CreateScript c = Editor();
        c.BoardClick("Quiz");
        Zelle(c, 0, 0).OnClick();
        Assert.Equal("Categorie: Kat0", Get<TMP_Text>(c, "categorieText").text);
        Assert.Equal("F00", Get<TMP_InputField>(c, "frageInput").text);
        Eingabe(c, "wertInput", "500");
        // Saving the now complete only question turns its cell green and marks the whole board
        // finished, which the list shows once the frame has ended.
        c.SaveQuestionEdit();
        Assert.Equal(gruen, Zelle(c, 0, 0).background.color);
        Assert.Equal("500", BoardSaver.LoadQuestion("Q-0-0").wert.ToString());
        c.BackToMenue();
        World.EndFrame();
        Assert.Equal(gruen, Farbe(Items(c, "boardItemHolder").Single()));

        c.BoardClick("Quiz");
        c.QuestionClick(0, 0);
        // Clearing the answer makes the question incomplete again: the cell turns red and the
        // board is no longer finished.
        Eingabe(c, "antwortInput", "");
        c.SaveQuestionEdit();
        Assert.Equal(rot, Zelle(c, 0, 0).background.color);
        Assert.False(BoardSaver.LoadBoard(data + "/Boards/Quiz").finished);
    }

    /// <summary>
    /// Types 2 and 7 both use the lineup editor.
    /// </summary>
    [Theory]
    [InlineData(2)]
    [InlineData(7)]
    public void FragetypWechseltPanelsUndLineupBleibt(int _typ)
    {
        SaveBoard("Quiz");
        CreateScript c = Editor();
        c.BoardClick("Quiz");
        c.QuestionClick(0, 0);
        // Setting the dropdown value alone switches the panels, with no further call.
        Get<TMP_Dropdown>(c, "typeDropdown").value = _typ;
        Assert.True(Shown(c, "lineupQuestion"));
        Assert.False(Shown(c, "normalQuestion"));
        Transform lineup = Get<Transform>(c, "lineupHolder");
        // The lineup editor starts with one empty entry. AddLineUp on it appends a second, and
        // both are saved in order.
        Assert.Equal(1, lineup.childCount);
        lineup.GetChild(0).GetComponent<LineUpItemScript>().AddLineUp();
        lineup.GetChild(0).GetComponent<LineUpItemScript>().lineUpInput.text = "Eins";
        lineup.GetChild(1).GetComponent<LineUpItemScript>().lineUpInput.text = "Zwei";
        c.SaveQuestionEdit();
        Assert.Equal(new[] { "Eins", "Zwei" }, BoardSaver.LoadQuestion("Q-0-0").lineup);

        c.QuestionClick(0, 0);
        World.EndFrame();
        // Reopening the question fills both entries back in once the frame has ended.
        Assert.Equal(new[] { "Eins", "Zwei" }, Enumerable.Range(0, 2).Select(i => lineup.GetChild(i).GetComponent<LineUpItemScript>().lineUpInput.text));
        // Type 3 shows the location picker together with the normal panel, and saving under it
        // stores no lineup.
        Get<TMP_Dropdown>(c, "typeDropdown").value = 3;
        Assert.True(Shown(c, "PickLocation"));
        Assert.True(Shown(c, "normalQuestion"));
        c.SaveQuestionEdit();
        Question q = BoardSaver.LoadQuestion("Q-0-0");
        Assert.Equal(3, q.type);
        Assert.Null(q.lineup);
    }

    [Fact]
    public void BrettEinstellungenWerdenGespeichert()
    {
        SaveBoard("Quiz");
        CreateScript c = Editor();
        c.BoardClick("Quiz");
        c.OpenStandardSettings();
        Eingabe(c, "strafeMultiplierInput", "1,5");
        Eingabe(c, "doubleForLastInput", "3");
        c.SaveBoard();
        Board b = BoardSaver.LoadBoard(data + "/Boards/Quiz");
        Assert.Equal((1.5f, 3), (b.strafeMultiplier, b.doubleForLast));
        Assert.True(Shown(c, "boardPanel"));
    }

    [Fact]
    public void ZurueckBautListeEinmalNeuUndZumHauptmenue()
    {
        SaveBoard("Quiz");
        CreateScript c = Editor();
        c.BackToMenue();
        World.EndFrame();
        // Going back rebuilds the list once, so the single saved board is not listed twice.
        Assert.Single(Items(c, "boardItemHolder"));
        c.BackToMain();
        // The last scene request is 0, and a main menu manager exists afterwards.
        Assert.Equal(0, SceneManager.requests[^1]);
        Assert.NotNull(Manager<MainMenue>());
    }

    [Fact]
    public void BrettImportieren()
    {
        SaveBoard("Import");
        BoardSaver.SaveDuel(new Duel { index = 0, question = "D", phrases = new[] { "p" } });
        Board b = BoardSaver.LoadBoard(data + "/Boards/Import");
        // The board now claims one duel, so the import also has to carry the duel saved at index
        // 0.
        b.duels = 1;
        BoardSaver.SaveBoard(b);
        // Moving the board out of Boards means the import has to copy it back in.
        Directory.Move(data + "/Boards/Import", data + "/Import");
        CreateScript c = Editor();
        // Each UploadBoard takes the next queued folder choice. The first call runs with none
        // queued and the second with the data root, which is not a board, and neither adds an
        // item.
        c.UploadBoard();
        FileBrowser.choices.Enqueue(data);
        c.UploadBoard();
        Assert.Equal(0, Get<Transform>(c, "boardItemHolder").childCount);
        FileBrowser.choices.Enqueue(data + "/Import");
        c.UploadBoard();
        Assert.True(File.Exists(data + "/Boards/Import/Questions/Q-1-1.BrainLag"));
        Assert.Equal("D", BoardSaver.LoadDuel(0).question);
        Assert.Equal(gruen, Farbe(Items(c, "boardItemHolder").Single()));
    }
}
