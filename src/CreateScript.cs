/*
 * Runs the board editor: Start lists each folder under persistentDataPath/Boards that BoardSaver
 * can load, tinted green when the board is finished and red otherwise. Choosing or creating a
 * board rebuilds questions and boardButtonScripts, both indexed [column][row], plus one header per
 * column, and every later edit indexes into these. Clicking a cell records currCollum and currRow.
 * The type dropdown, lineup fields and image and audio loaders then write into that cell's
 * Question. SaveQuestionEdit persists the question and the board and recomputes the per-cell ready
 * flags and the board's finished state. Views are swapped by toggling panels with SetActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using AnotherFileBrowser.Windows;
using UnityEngine.Networking;
using System.IO;

public class CreateScript : MonoBehaviour, IManager
{
    /// <summary>
    /// Board being edited, set by ChooseBoard or by the new-board branch of SaveBoard. Methods that
    /// rename categories or save questions dereference it, so one of those must have run first.
    /// </summary>
    Board board;

    /// <summary>
    /// Questions of the open board, indexed [column][row] to match board.categorieNames and
    /// board.rows. The editor and the media loaders change these entries in place before they are
    /// saved.
    /// </summary>
    List<List<Question>> questions;

    [Header("Panels")]
    [SerializeField] GameObject startPanel;
    [SerializeField] GameObject boardPanel;
    [SerializeField] GameObject standardSettingsPanel;
    [SerializeField] GameObject questionEditPanel;
    [SerializeField] GameObject categorieNamePanel;
    [SerializeField] GameObject settingsPanel;
    [SerializeField] SettingsScript settingsScript;

    [Header("StartPanel")]
    [SerializeField] GameObject boardItemPref;
    [SerializeField] Transform boardItemHolder;

    [Header("Board Panel")]
    [SerializeField] Transform boardHolder;
    [SerializeField] GameObject headerPrefab;
    [SerializeField] GameObject questionPrefab;
    /// <summary>
    /// One header per column. They are kept so the old headers can be destroyed before a board is
    /// rebuilt.
    /// </summary>
    List<HeaderButtonScript> headerButtonScripts = new List<HeaderButtonScript>();
    /// <summary>
    /// Same [column][row] shape as questions, so a cell's button can be recolored or relabelled
    /// when its question is saved.
    /// </summary>
    List<List<BoardButtonScript>> boardButtonScripts = new List<List<BoardButtonScript>>();

    [Header("Standard Settings Panel")]
    [SerializeField] GameObject createUI;
    [SerializeField] TMP_InputField nameInput;
    [SerializeField] TMP_InputField collumsInput;
    [SerializeField] TMP_InputField rowsInput;
    [SerializeField] TMP_InputField strafeMultiplierInput;
    [SerializeField] TMP_InputField doubleForLastInput;
    [SerializeField] TMP_InputField[] jokerInputs;
    /// <summary>
    /// Chooses the branch SaveBoard takes. NewBoard sets it, and it is cleared once a new board has
    /// been created.
    /// </summary>
    bool newBoard;

    [Header("Question Edit Panel")]
    [SerializeField] GameObject normalQuestion;
    [SerializeField] GameObject lineupQuestion;
    [SerializeField] GameObject UploadAntwortImage;
    [SerializeField] GameObject PickLocation;
    [SerializeField] TMP_Text categorieText;
    [SerializeField] TMP_InputField wertInput;
    [SerializeField] TMP_Dropdown typeDropdown;
    [SerializeField] TMP_InputField frageInput;
    [SerializeField] RawImage frageImageDisplay;
    [SerializeField] GameObject frageSoundButton;
    [SerializeField] GameObject lineupPrefab;
    [SerializeField] Transform lineupHolder;
    [SerializeField] TMP_InputField antwortInput;
    [SerializeField] RawImage antwortImageDisplay;
    [SerializeField] GameObject antwortSoundButton;
    /// <summary>
    /// Cell currently open in the question editor. CategorieClick sets only currCollum, for the
    /// column being renamed.
    /// </summary>
    int currCollum, currRow;
    /// <summary>
    /// Question type chosen through ChangeQuestionType. SaveQuestionEdit writes this value to the
    /// question rather than reading the dropdown.
    /// </summary>
    int type;
    Texture2D questionImage;
    Texture2D answerImage;
    AudioClip questionSound;
    AudioClip answerSound;
    /// <summary>
    /// Location data copied from the open question and written back unchanged on save.
    /// ChangeQuestionType clears it on the stored question for every type except 3.
    /// </summary>
    float[] coords;
    List<LineUpItemScript> lineupItems = new List<LineUpItemScript>();

    [Header("Categorie Name Panel")]
    [SerializeField] TMP_InputField categorieNameInput;

    /// <summary>
    /// Marks unfinished boards and questions that are not ready; green marks finished or ready
    /// ones.
    /// </summary>
    Color red = new Color(0.8f, 0.2f, 0.2f);
    Color green = new Color(0.15f, 0.6f, 0.15f);

    void Start()
    {
        // 1x1 placeholder textures give Texture2D.LoadImage in OpenQuestionEdit something to fill.
        // LoadImage resizes the texture to the decoded image.
        questionImage = new Texture2D(1, 1);
        answerImage = new Texture2D(1, 1);

        LoadDirectories();
    }

    void LoadDirectories() //Ladet alle Subdirectories/Boards im Boards ordner
    {
        // The Boards folder must exist, otherwise Directory.GetDirectories throws.
        string[] boardFolders = Directory.GetDirectories(Application.persistentDataPath + "/Boards");

        for (int i = 0; i < boardFolders.Length; i++)
        {
            Board _b = BoardSaver.LoadBoard(boardFolders[i]);
            // Folders for which BoardSaver.LoadBoard returns null are skipped, so they get no list
            // entry.
            if(_b != null)
            {
                GameObject _go = Instantiate(boardItemPref, boardItemHolder);

                if (_b.finished)
                {
                    _go.GetComponent<BoardItemScript>().SetUp(_b.boardName, green);
                }
                else
                {
                    _go.GetComponent<BoardItemScript>().SetUp(_b.boardName, red);
                }
            }
        }
    }

    public void BackToMain()
    {
        SceneManager.LoadScene(0);
    }

    public void BackToMenue() //Zurück zum boardRepo/StartPanel
    {
        // Destroy only takes effect at the end of the frame, so childCount stays the same during
        // this loop and every old item is removed before LoadDirectories adds fresh ones.
        for (int i = 0; i < boardItemHolder.childCount; i++)
        {
            Destroy(boardItemHolder.GetChild(i).gameObject);
        }
        LoadDirectories();

        boardPanel.SetActive(false);
        startPanel.SetActive(true);
    }

    public void OpenSettings() //Aktiviert/Deaktiviert das Settingspanel
    {
        settingsPanel.SetActive(!settingsPanel.activeSelf);

        // Runs on both opening and closing. Both settings are percentages, for example master 80
        // and music 50 give 0.8 * 0.5 = 0.4.
        GetComponent<AudioSource>().volume = settingsScript.settingsData.masterVolume / 100f * (settingsScript.settingsData.musicVolume / 100f);
    }

    public void CloseSettings() //Schließt das Settingspanel
    {
        // Closing reuses the toggle, so the volume is also recomputed from the settings when the
        // panel is closed.
        OpenSettings();
    }

    public void UploadBoard() //Lässt ein Platform Dependent File Browser über einen asynchronen callback ein Board hochladen
    {
        BrowserProperties bp = new BrowserProperties();
        bp.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
        bp.filterIndex = 0;

        new FileBrowser().OpenFolderBrowser(bp, path =>
        {
            LoadBoard(path);
        });
    }

    /// <summary>
    /// Every question ("Q-column-row", so column 1 row 3 is "Q-1-3") and every duel is loaded into
    /// memory before anything is saved. The board is then written first, followed by its questions
    /// and duels, and a list entry is added for it.
    /// </summary>
    void LoadBoard(string _path) //Lädt die Board, Question und Duellen Daten vom ausgewählten Ordner und trägt sie in den gleichen Pfad des BoardUploaders ein
    {
        Board _b = BoardSaver.LoadBoard(_path);
        if (_b == null) return;

        List<Question> _questions = new List<Question>();
        List<Duel> _duels = new List<Duel>();

        for (int i = 0; i < _b.categorieNames.Length; i++)
        {
            for (int j = 0; j < _b.rows; j++)
            {
                _questions.Add(BoardSaver.LoadQuestion("Q-" + i.ToString() + "-" + j.ToString()));
            }
        }
        for (int i = 0; i < _b.duels; i++)
        {
            _duels.Add(BoardSaver.LoadDuel(i));
        }

        BoardSaver.SaveBoard(_b);
        for (int i = 0; i < _questions.Count; i++)
        {
            BoardSaver.SaveQuestion(_questions[i]);
        }
        for (int i = 0; i < _b.duels; i++)
        {
            BoardSaver.SaveDuel(_duels[i]);
        }

        GameObject _go = Instantiate(boardItemPref, boardItemHolder);

        if (_b.finished)
        {
            _go.GetComponent<BoardItemScript>().SetUp(_b.boardName, green);
        }
        else
        {
            _go.GetComponent<BoardItemScript>().SetUp(_b.boardName, red);
        }
    }

    public void BoardClick(string name) //Board klicked
    {
        ChooseBoard(name);
    }

    public void ChooseBoard(string _boardName) //Board wird geladen und in den Editor geladen
    {
        // The column count comes from the length of categorieNames and the row count from
        // board.rows.
        board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/" + _boardName);

        int _collums = board.categorieNames.Length;
        int _rows = board.rows;
        // Fits the grid into 1650x950. With 5 columns and 5 rows, a cell is 1650/5.5 = 300 by
        // 950/6.5 ≈ 146, leaving half a cell spare on each axis.
        boardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1650 / (_collums + 0.5f), 950 / (_rows + 1.5f));
        // The spare half cell is split over the gaps. For 5x5, the x gap is 1650/(5.5*4*2) = 37.5
        // (5*300 + 4*37.5 = 1650). The y gap is 950/(6.5*5*2) ≈ 14.6 over the header row plus 5
        // question rows. A single column would divide by zero, so it gets no x gap.
        boardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(_collums > 1 ? 1650 / ((_collums + 0.5f) * (_collums - 1) * 2) : 0, 950 / ((_rows + 1.5f) * _rows * 2));

        questions = new List<List<Question>>();

        // Old headers and cells are destroyed before the grid is refilled, so buttons from a
        // previous board never stay in boardHolder.
        for (int i = 0; i < headerButtonScripts.Count; i++)
        {
            Destroy(headerButtonScripts[i].gameObject);
        }
        headerButtonScripts = new List<HeaderButtonScript>();
        for (int i = 0; i < boardButtonScripts.Count; i++)
        {
            for (int j = 0; j < boardButtonScripts[i].Count; j++)
            {
                Destroy(boardButtonScripts[i][j].gameObject);
            }
        }
        boardButtonScripts = new List<List<BoardButtonScript>>();

        for (int i = 0; i < _collums; i++)
        {
            questions.Add(new List<Question>());
            boardButtonScripts.Add(new List<BoardButtonScript>());
            // Children are added column by column, each header followed by its rows. The grid
            // layout's fill settings decide how this order appears on screen.
            HeaderButtonScript _header = Instantiate(headerPrefab, boardHolder).GetComponent<HeaderButtonScript>();
            headerButtonScripts.Add(_header);
            _header.nameText.text = board.categorieNames[i];
            _header.collum = i;

            for (int j = 0; j < _rows; j++)
            {
                Question _q = BoardSaver.LoadQuestion("Q-" + i.ToString() + "-" + j.ToString());
                questions[i].Add(_q);

                BoardButtonScript _bts = Instantiate(questionPrefab, boardHolder).GetComponent<BoardButtonScript>();
                boardButtonScripts[i].Add(_bts);
                // A cell's color reflects the ready flag stored with its question.
                if (_q.ready) _bts.background.color = green;
                else _bts.background.color = red;
                _bts.wertTxt.text = _q.wert.ToString();
                _bts.collum = i;
                _bts.row = j;
            }
        }

        startPanel.SetActive(false);
        boardPanel.SetActive(true);
    }

    /// <summary>
    /// Resets the creation form. The multiplier default uses a decimal comma, which SaveBoard turns
    /// into a dot before parsing.
    /// </summary>
    public void NewBoard() //Erstellt ein neues Standardboard 
    {
        //StartEditPanel -> StandardSettingsPanel(mit reset)
        startPanel.SetActive(false);
        standardSettingsPanel.SetActive(true);
        createUI.SetActive(true);

        nameInput.text = "";
        collumsInput.text = "5";
        rowsInput.text = "5";
        strafeMultiplierInput.text = "0,5";
        doubleForLastInput.text = "5";

        newBoard = true;
    }

    public void OpenStandardSettings() //Über ein Button über dem Board wird das StandardSettingsPanel geöffnet
    {
        boardPanel.SetActive(false);
        standardSettingsPanel.SetActive(true);
    }

    /// <summary>
    /// An existing board only takes the multiplier and doubleForLast values, and the column and row
    /// inputs are ignored. Numeric fields go through int.Parse, so text that is not a whole number
    /// throws.
    /// </summary>
    public void SaveBoard() //Speichert das Standardboard
    {
        if (!newBoard)
        {
            // The comma is swapped for a dot and parsed with the invariant culture, so "0,5" and
            // "0.5" both give 0.5.
            board.strafeMultiplier = float.Parse(strafeMultiplierInput.text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            board.doubleForLast = int.Parse(doubleForLastInput.text);

            BoardSaver.SaveBoard(board);

            standardSettingsPanel.SetActive(false);
            boardPanel.SetActive(true);
        }
        else
        {
            // A new board needs at least one column, at least one row and a name with no existing
            // folder. Otherwise nothing happens and the settings panel stays open.
            if(int.Parse(collumsInput.text) >= 1 && int.Parse(rowsInput.text) >= 1 && !Directory.Exists(Application.persistentDataPath + "/Boards/" + nameInput.text))
            {
                board = new Board();
                board.boardName = nameInput.text;
                board.categorieNames = new string[int.Parse(collumsInput.text)];
                for (int i = 0; i < board.categorieNames.Length; i++)
                {
                    board.categorieNames[i] = "Empty Category";
                }
                board.rows = int.Parse(rowsInput.text);
                // Flat ready array of columns*rows entries (25 for 5x5), addressed as column*rows
                // + row in SaveQuestionEdit.
                board.ready = new bool[board.categorieNames.Length * board.rows];
                board.strafeMultiplier = float.Parse(strafeMultiplierInput.text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                board.doubleForLast = int.Parse(doubleForLastInput.text);
                // The board is saved before its questions, each of which is saved as it is created
                // below.
                BoardSaver.SaveBoard(board);

                int _collums = board.categorieNames.Length;
                int _rows = board.rows;
                boardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1650 / (_collums + 0.5f), 950 / (_rows + 1.5f));
                boardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(_collums > 1 ? 1650 / ((_collums + 0.5f) * (_collums - 1) * 2) : 0, 950 / ((_rows + 1.5f) * _rows * 2));
                questions = new List<List<Question>>();
                for (int i = 0; i < headerButtonScripts.Count; i++)
                {
                    Destroy(headerButtonScripts[i].gameObject);
                }
                headerButtonScripts = new List<HeaderButtonScript>();
                for (int i = 0; i < boardButtonScripts.Count; i++)
                {
                    for (int j = 0; j < boardButtonScripts[i].Count; j++)
                    {
                        Destroy(boardButtonScripts[i][j].gameObject);
                    }
                }
                boardButtonScripts = new List<List<BoardButtonScript>>();

                for (int i = 0; i < _collums; i++)
                {
                    questions.Add(new List<Question>());
                    boardButtonScripts.Add(new List<BoardButtonScript>());
                    HeaderButtonScript _header = Instantiate(headerPrefab, boardHolder).GetComponent<HeaderButtonScript>();
                    headerButtonScripts.Add(_header);
                    _header.nameText.text = "Empty Category";
                    _header.collum = i;

                    for (int j = 0; j < _rows; j++)
                    {
                        Question _q = new Question();
                        questions[i].Add(_q);
                        // Default values rise by 100 per row, starting at 200: row 0 is 200 and
                        // row 4 is 600.
                        _q.wert = (j + 2) * 100;
                        // Byte lengths of stored media: [0] question image, [1] question audio,
                        // [2] answer image, [3] answer audio. A value of 0 means that media is
                        // absent.
                        _q.mediaSize = new int[4];
                        _q.categorie = i;
                        _q.index = j;
                        _q.type = 0; //Defaul type

                        BoardButtonScript _bts = Instantiate(questionPrefab, boardHolder).GetComponent<BoardButtonScript>();
                        boardButtonScripts[i].Add(_bts);
                        _bts.background.color = red;
                        _bts.wertTxt.text = _q.wert.ToString();
                        _bts.collum = i;
                        _bts.row = j;

                        // Saving each blank question now lets ChooseBoard later load every cell by
                        // its "Q-column-row" name.
                        BoardSaver.SaveQuestion(_q);
                    }
                }

                // Later saves from the settings panel take the update branch for this board.
                newBoard = false;
                createUI.SetActive(false);
                standardSettingsPanel.SetActive(false);
                boardPanel.SetActive(true);
            }
        }
    }

    public void QuestionClick(int collum, int row) //Question im Board wurde geklicked
    {
        OpenQuestionEdit(collum, row);
    }

    public void CategorieClick(int collum) //Der FaceButton über den Categorien wurde geklickt
    {
        currCollum = collum;
        categorieNamePanel.SetActive(true);
    }

    public void ChangeCatgorieName() //Der Name der Categorie wurde geändert 
    {
        // The rename is persisted by saving the whole board again.
        board.categorieNames[currCollum] = categorieNameInput.text;
        headerButtonScripts[currCollum].nameText.text = board.categorieNames[currCollum];
        BoardSaver.SaveBoard(board);
        categorieNamePanel.SetActive(false);
    }

    public void OpenQuestionEdit(int collum, int row) //Geöffnet, wenn eine Question im Board geklickt wurde
    {
        categorieText.text = "Categorie: " + board.categorieNames[collum];
        currCollum = collum;
        currRow = row;

        Question _q = questions[currCollum][currRow];
        typeDropdown.value = _q.type;
        // Types 2 and 7 are edited as lineups, and type 3 replaces the answer image upload with a
        // location picker.
        if(_q.type == 2 || _q.type == 7)
        {
            normalQuestion.SetActive(false);
            lineupQuestion.SetActive(true);
        }
        else
        {
            lineupQuestion.SetActive(false);
            normalQuestion.SetActive(true);
        }

        if (_q.type == 3)
        {
            UploadAntwortImage.SetActive(false);
            PickLocation.SetActive(true);
        }
        else
        {
            PickLocation.SetActive(false);
            UploadAntwortImage.SetActive(true);
        }
        wertInput.text = _q.wert.ToString();
        frageInput.text = _q.question;
        antwortInput.text = _q.answer;

        // Lineup fields are rebuilt on every open. Type 7 is rebuilt only when a lineup array
        // exists.
        for (int i = 0; i < lineupItems.Count; i++)
        {
            Destroy(lineupItems[i].gameObject);
        }
        lineupItems = new List<LineUpItemScript>();
        if (_q.type == 2 || (_q.type == 7 && _q.lineup != null))
        {
            for (int i = 0; i < _q.lineup.Length; i++)
            {
                // AddLineUp appends, so index i is the field just created.
                AddLineUp();
                lineupItems[i].lineUpInput.text = _q.lineup[i];
            }
        }

        // Media is decoded only when its mediaSize slot is positive. The placeholder textures are
        // refilled rather than replaced.
        if (_q.mediaSize[0] > 0)
        {
            questionImage.LoadImage(_q.image);
            DisplayImage(true);
        }
        else frageImageDisplay.gameObject.SetActive(false);

        if (_q.mediaSize[1] > 0)
        {
            // Stored audio bytes are turned back into a clip so PlayAudio can preview it.
            questionSound = WavUtility.ToAudioClip(_q.audio, 1, "questionSound");
            frageSoundButton.SetActive(true);
        }
        else frageSoundButton.SetActive(false);

        if (_q.mediaSize[2] > 0)
        {
            answerImage.LoadImage(_q.answerImage);
            DisplayImage(false);
        }
        else antwortImageDisplay.gameObject.SetActive(false);

        if (_q.mediaSize[3] > 0)
        {
            answerSound = WavUtility.ToAudioClip(_q.answerAudio, 1, "answerSound");
            antwortSoundButton.SetActive(true);
        }
        else antwortSoundButton.SetActive(false);

        // Kept in a field so SaveQuestionEdit can write the value back unchanged.
        coords = _q.coords;

        boardPanel.SetActive(false);
        questionEditPanel.SetActive(true);
    }

    public void SaveQuestionEdit() //Speichert die geänderten Fragendaten
    {
        // Stops any preview still playing before the editor closes.
        GetComponent<AudioSource>().Stop();

        Question _q = questions[currCollum][currRow];
        _q.categorie = currCollum;
        _q.index = currRow;
        _q.type = type;
        _q.wert = int.Parse(wertInput.text);
        boardButtonScripts[currCollum][currRow].wertTxt.text = _q.wert.ToString();
        _q.question = frageInput.text;
        _q.answer = antwortInput.text;

        // For lineup types the array is rebuilt from the fields in their on-screen order. Other
        // types keep whatever lineup ChangeQuestionType left behind.
        if (_q.type == 2 || _q.type == 7)
        {
            _q.lineup = new string[lineupItems.Count];
            for (int i = 0; i < _q.lineup.Length; i++)
            {
                _q.lineup[i] = lineupItems[i].lineUpInput.text;
            }
        }

        _q.coords = coords;

        questions[currCollum][currRow] = _q;
        // A question is ready when its value is positive, it has some prompt (text, image, audio
        // or at least one lineup entry) and its answer is not empty. For example, value 300, an
        // image, no question text and answer "Paris" is ready, while value 0 is never ready.
        if (_q.wert > 0 && ((!string.IsNullOrEmpty(_q.question) || _q.image != null || _q.audio != null || (_q.lineup != null && _q.lineup.Length >= 1)) && !string.IsNullOrEmpty(_q.answer)))
        {
            _q.ready = true;
            // Flat index: column 2 row 3 on a 5-row board gives 2*5 + 3 = 13.
            board.ready[currCollum * board.rows + currRow] = true;
            boardButtonScripts[currCollum][currRow].background.color = green;

            // Finished is recomputed over every cell, so a single false entry clears it.
            board.finished = true;
            for (int i = 0; i < board.ready.Length; i++)
            {
                if (!board.ready[i]) board.finished = false;
            }
        }
        else
        {
            _q.ready = false;
            board.ready[currCollum * board.rows + currRow] = false;
            // A cell that is not ready is enough to clear finished without scanning the other
            // cells.
            board.finished = false;
            boardButtonScripts[currCollum][currRow].background.color = red;
        }

        // Clips are dropped after saving. The bytes already live in the question, and
        // OpenQuestionEdit rebuilds the clips from them.
        questionSound = null;
        answerSound = null;

        // Board and question are saved together so the ready array and the question's own ready
        // flag stay in step on disk.
        BoardSaver.SaveBoard(board);

        BoardSaver.SaveQuestion(_q);

        questionEditPanel.SetActive(false);
        boardPanel.SetActive(true);
    }

    /// <summary>
    /// Clears media that the new type does not use directly on the stored question. Switching to a
    /// lineup type drops the question image and audio and starts one empty lineup field. Other
    /// types drop the lineup. Type 3 drops the answer image, and every other type drops coords.
    /// </summary>
    public void ChangeQuestionType(int _value) //Der Typ der Frage hat sich geändert
    {
        type = _value;
        if (_value == 2 || _value == 7)
        {
            questions[currCollum][currRow].image = null;
            questions[currCollum][currRow].mediaSize[0] = 0;
            questions[currCollum][currRow].audio = null;
            questions[currCollum][currRow].mediaSize[1] = 0;

            for (int i = 0; i < lineupItems.Count; i++)
            {
                Destroy(lineupItems[i].gameObject);
            }
            lineupItems = new List<LineUpItemScript>();
            AddLineUp();
            normalQuestion.SetActive(false);
            lineupQuestion.SetActive(true);
        }
        else
        {
            questions[currCollum][currRow].lineup = null;
            lineupQuestion.SetActive(false);
            normalQuestion.SetActive(true);
        }

        if (_value == 3)
        {
            questions[currCollum][currRow].answerImage = null;
            questions[currCollum][currRow].mediaSize[2] = 0;
            UploadAntwortImage.SetActive(false);
            PickLocation.SetActive(true);
        }
        else
        {
            questions[currCollum][currRow].coords = null;
            PickLocation.SetActive(false);
            UploadAntwortImage.SetActive(true);
        }
    }

    #region Questions

    /// <summary>
    /// Also reached from the button on each lineup field through LineUpItemScript.
    /// </summary>
    public void AddLineUp() //Fügt ein weiteres Lineupfeld hinzu
    {
        lineupItems.Add(Instantiate(lineupPrefab, lineupHolder).GetComponent<LineUpItemScript>());
    }

    /// <summary>
    /// Fits the image into a 400x250 box and keeps its aspect ratio. An 800x400 image scales by 0.5
    /// to 400x200, which fits. A 1000x1000 image would be 400 tall at width 400, so it is scaled to
    /// 250/1000 instead, giving 250x250.
    /// </summary>
    void DisplayImage(bool _q) //Zeigt das Bild auf des RawImages im UI an
    {
        if (_q) //für Frage
        {
            frageImageDisplay.gameObject.SetActive(true);
            frageImageDisplay.texture = questionImage;

            float _ratioA = 400 / (float)questionImage.width;

            if (questionImage.height * _ratioA <= 250)
            {
                frageImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(400, questionImage.height * _ratioA);
            }
            else
            {
                frageImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2((questionImage.width * (250 / (float)questionImage.height)), 250);
            }
        }
        else
        {
            antwortImageDisplay.gameObject.SetActive(true);
            antwortImageDisplay.texture = answerImage;

            // Same fitting rule as the question image, applied to the answer image.
            float _ratioA = 400 / (float)answerImage.width;
            if (answerImage.height * _ratioA <= 250)
            {
                antwortImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(400, answerImage.height * _ratioA);
            }
            else
            {
                antwortImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2((answerImage.width * (250 / (float)answerImage.height)), 250);
            }
        }
    }

    public void PlayAudio(bool _q) //Spielt Audio ab
    {
        // Stops the current sound first so previews do not overlap.
        GetComponent<AudioSource>().Stop();
        if (_q)
        {
            GetComponent<AudioSource>().PlayOneShot(questionSound);
        }
        else
        {
            GetComponent<AudioSource>().PlayOneShot(answerSound);
        }
    }

    public void SelectImage(bool _q) //Wählt das anzuzeigende Bild
    {
        BrowserProperties bp = new BrowserProperties();
        bp.filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
        bp.filterIndex = 0;

        // The browser returns the chosen file path asynchronously, and the load runs as a
        // coroutine.
        new FileBrowser().OpenFileBrowser(bp, path =>
        {
            StartCoroutine(LoadImage(path, _q));
        });
    }

    /// <summary>
    /// On a connection or protocol error only the message is logged and the question is left
    /// unchanged. On success the texture is re-encoded as PNG whatever its source format, and
    /// mediaSize records the PNG byte length. The target cell is read from currCollum and currRow
    /// when the download completes.
    /// </summary>
    IEnumerator LoadImage(string _path, bool _q) //Lädt Bild wenn aus urls wird 
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(_path))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                Texture2D uwrTexture = DownloadHandlerTexture.GetContent(uwr);
                if (_q)
                {
                    questionImage = uwrTexture;
                    questions[currCollum][currRow].image = questionImage.EncodeToPNG();
                    questions[currCollum][currRow].mediaSize[0] = questions[currCollum][currRow].image.Length;
                }
                else
                {
                    answerImage = uwrTexture;
                    questions[currCollum][currRow].answerImage = answerImage.EncodeToPNG();
                    questions[currCollum][currRow].mediaSize[2] = questions[currCollum][currRow].answerImage.Length;
                }
                DisplayImage(_q);
            }
        }
    }

    public void SelectAudio(bool _q) //Wählt das abzuspielende Audio
    {
        BrowserProperties bp = new BrowserProperties();
        bp.filter = "Audio files (*.mp3)| *.mp3";
        bp.filterIndex = 0;

        new FileBrowser().OpenFileBrowser(bp, path =>
        {
            StartCoroutine(LoadAudio(path, _q));
        });
    }

    IEnumerator LoadAudio(string _path, bool _q) //Lädt Audio wenn aus urls
    {
        // The file is decoded as MPEG and then stored as WAV bytes through WavUtility. mediaSize
        // holds the length of those WAV bytes.
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(_path, AudioType.MPEG))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                AudioClip uwrSound = DownloadHandlerAudioClip.GetContent(uwr);
                if (_q)
                {
                    questionSound = uwrSound;
                    questions[currCollum][currRow].audio = WavUtility.FromAudioClip(questionSound);
                    questions[currCollum][currRow].mediaSize[1] = questions[currCollum][currRow].audio.Length;
                    // Showing the play button lets the freshly loaded clip be previewed at once.
                    frageSoundButton.SetActive(true);
                }
                else
                {
                    answerSound = uwrSound;
                    questions[currCollum][currRow].answerAudio = WavUtility.FromAudioClip(answerSound);
                    questions[currCollum][currRow].mediaSize[3] = questions[currCollum][currRow].answerAudio.Length;
                    antwortSoundButton.SetActive(true);
                }
            }
        }
    }
    #endregion
}
