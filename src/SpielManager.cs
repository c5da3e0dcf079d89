/*
 * Runs a networked quiz board game on Mirror, where the server instance acts as host and the other
 * peers are players. Play moves from the lobby to a game start, where every peer loads the chosen
 * board from its own local Boards folder, and then into question and duel rounds driven by host
 * buttons. Public host methods change state on the server and push it out through ClientRpc calls.
 * Player input reaches the server through Commands that need no authority and carry the player's
 * index. Many ClientRpc methods also run on the host instance and return early on isServer after
 * the shared part, so playerNames, playerPunkte and playerItems stay aligned by player index on
 * every peer.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// One component instance serves both roles; isServer decides which panels and branches apply on
/// each peer.
/// </summary>
public class SpielManager : NetworkBehaviour, IManager
{
    private Board board;
    /// <summary>
    /// Indexed as [column][row], matching the Q-column-row keys used when questions are loaded.
    /// </summary>
    private List<List<Question>> questions;
    private List<Duel> duels;

    private string myName;
    /// <summary>
    /// This peer's index into playerNames and playerPunkte. It equals the number of names already
    /// in the lobby when the peer joined, and it is the index sent with buzzer and text input
    /// commands.
    /// </summary>
    private int playerID;

    private List<string> playerNames = new List<string>();
    private List<int> playerPunkte = new List<int>();
    private List<PlayerItemScript> playerItems = new List<PlayerItemScript>();
    private string currBoardName = "";

    /// <summary>
    /// Counts SendReadyCMD calls on the server; see SendReadyCMD for when it fires and resets.
    /// </summary>
    private int ready = 0;
    /// <summary>
    /// Number of distinct tiles opened so far. ShowQuestionPanel raises it, and it is compared with
    /// the board size to decide the doubled final phase.
    /// </summary>
    private int question = 0;
    /// <summary>
    /// Set when the host starts the game; while it is true, a late joiner asking through
    /// GetStartedCMD is sent back to scene 0.
    /// </summary>
    private bool started;

    /// <summary>
    /// One count per joker kind, parsed from jokerInputs on the host and sent to every peer at game
    /// start.
    /// </summary>
    private int[] joker = new int[3];

    #region Start UI

    [SerializeField] private GameObject nameInputFeld;
    [SerializeField] private GameObject loadingScreen;

    [SerializeField] private GameObject lobbyPanel;
    [SerializeField] private GameObject hostPanel;
    [SerializeField] private GameObject playerPanel;

    [SerializeField] private GameObject settingsPanel;

    [SerializeField] SettingsScript settingsScript;

    [Header("Name Input Feld")]
    [SerializeField] private TMP_InputField nameInput;

    [Header("Lobby")]
    [SerializeField] private GameObject playerLobbyItemPrefab;
    [SerializeField] private Transform playerLobbyItemHolder;
    [SerializeField] private GameObject hostLobbyUI;

    [SerializeField] private TMP_Text playerLobbyText;
    [SerializeField] private GameObject boardItemPrefab;
    [SerializeField] private Transform boardItemHolder;

    [SerializeField] private TMP_InputField[] jokerInputs;

    #endregion

    #region Spiel UI

    [Header("Game")]
    [SerializeField] private GameObject headerPrefab;
    [SerializeField] private GameObject questionPrefab;

    [SerializeField] private Color questionActiveColor;
    [SerializeField] private Color questionInactiveColor;
    [SerializeField] private Color questionGoldenColor;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioSource soundSource;
    [SerializeField] private AudioClip buzzerSound;
    [SerializeField] private AudioClip correctSound;
    [SerializeField] private AudioClip inCorrectSound;

    /// <summary>
    /// currQuestion, currCol and currRow are set in QuestionClick on the host and in
    /// ShowQuestionPanelRPC on players. Later reveal RPCs read them, so the panel must be shown
    /// before any text, image or audio reveal.
    /// </summary>
    private Question currQuestion;
    private int currCol;
    private int currRow;

    private List<List<BoardButtonScript>> boardButtonScripts;
    /// <summary>
    /// Host only, sized [columns, rows] in SetUpHost; an entry becomes true once EndQuestion ran
    /// for that tile.
    /// </summary>
    private bool[,] questionAnswered;
    /// <summary>
    /// Set by the duel RPCs on every instance, the host included, and read on the host in
    /// RevealAnswer.
    /// </summary>
    private bool duelOver;
    /// <summary>
    /// True while it is the left player's turn (choosenDuelPlayers[0]) and false for the right
    /// player.
    /// </summary>
    private bool duelErsterDran;

    #endregion

    #region PlayerUI

    [Header("Player UI")]
    [SerializeField] private GameObject boardPanel;
    [SerializeField] private GameObject questionPanel;
    [SerializeField] private GameObject duelPanel;

    [SerializeField] private Transform playerBoardHolder;

    [SerializeField] private GameObject playerItemPrefab;
    [SerializeField] private Transform playerItemHolder;

    [SerializeField] private Image playerQuestionBackground;

    [SerializeField] private Image buzzer;
    [SerializeField] private TMP_InputField inputField;

    [SerializeField] private TMP_Text categorieTxt;
    [SerializeField] private TMP_Text wertTxt;
    [SerializeField] private RawImage questionImage;
    [SerializeField] private TMP_Text frageTxt;
    [SerializeField] private GameObject antwortObj;
    [SerializeField] private TMP_Text antwortTXT;
    [SerializeField] private GameObject lineupPrefab;
    [SerializeField] private Transform lineupHolder;
    [SerializeField] private GameObject doubleImage;

    [SerializeField] private TMP_Text duelQuestion;
    [SerializeField] private GameObject duelAnswerPrefab;
    [SerializeField] private Transform duelAnswerHolder;
    [SerializeField] private TMP_Text duelPlayerLinksTxt;
    [SerializeField] private TMP_Text duelPlayerRechtsTxt;
    [SerializeField] private Image duelPlayerLinks;
    [SerializeField] private Image duelPlayerRechts;

    [SerializeField] private Color buzzerActive;
    [SerializeField] private Color buzzerDeactive;
    [SerializeField] private Color buzzerPressed;

    private Texture2D questionTexture;
    private Texture2D answerTexture;

    private AudioClip questionAudio;
    private AudioClip answerAudio;

    /// <summary>
    /// Empty answer slots, one per duel phrase on players, filled in as the host reveals each
    /// phrase.
    /// </summary>
    private List<TMP_Text> duelAntwortListe;

    #endregion

    #region HostUI

    [Header("HostUI")]
    [SerializeField] private GameObject hostBoardPanel;
    [SerializeField] private GameObject hostQuestionPanel;
    [SerializeField] private GameObject hostDuelPanel;

    [SerializeField] private Transform hostBoardHolder;

    [SerializeField] private GameObject playerHostItemPrefab;
    [SerializeField] private Transform playerHostItemHolder;

    [SerializeField] private GameObject hostDoubleImage;
    [SerializeField] private Image hostQuestionBackground;

    [SerializeField] private TMP_Text selectedCallerTxt;
    [SerializeField] private TMP_Text hostCategorieTxt;
    [SerializeField] private TMP_Text hostWertTxt;
    [SerializeField] private TMP_Text hostFrageTxt;
    [SerializeField] private TMP_Text hostAntwortTXT;
    [SerializeField] private RawImage hostQuestionImage;
    [SerializeField] private Transform hostLineupHolder;

    [SerializeField] private GameObject showQuestionPanelBtn;
    [SerializeField] private GameObject AllShowBtns;
    [SerializeField] private GameObject showQuestionTextBtn;
    [SerializeField] private GameObject showQuestionImageBtn;
    [SerializeField] private GameObject showNewLineupBtn;
    [SerializeField] private GameObject playQuestionSoundBtns;
    [SerializeField] private GameObject showAnswerTextBtn;
    [SerializeField] private GameObject showAnswerImageBtn;
    [SerializeField] private GameObject playAnswerSoundBtns;
    [SerializeField] private GameObject decideCorrectness;
    [SerializeField] private GameObject closeQuestionBtn;
    [SerializeField] private GameObject endQuestionBtn;
    [SerializeField] private GameObject StopAudioBtn;

    [SerializeField] private GameObject hostDuelSettingsPanel;
    [SerializeField] private GameObject hostDuelPlayPanel;

    [SerializeField] private Transform duelHolder;
    [SerializeField] private GameObject duelItemPrefab;
    [SerializeField] private Transform playerDuelHolder;
    [SerializeField] private GameObject playerDuelItemPrefab;
    [SerializeField] private Transform playerDuelSelectedHolder;
    [SerializeField] private GameObject playerDuelSelectedItemPrefab;
    [SerializeField] private TMP_InputField duelEinsatzInput;
    [SerializeField] private TMP_Text duelNameTxt;

    [SerializeField] private TMP_Text hostDuelQuestion;
    [SerializeField] private GameObject hostDuelAnswerPrefab;
    [SerializeField] private Transform hostDuelAnswerHolder;
    [SerializeField] private TMP_Text hostDuelPlayerLinksTxt;
    [SerializeField] private TMP_Text hostDuelPlayerRechtsTxt;
    [SerializeField] private Image hostDuelPlayerLinks;
    [SerializeField] private Image hostDuelPlayerRechts;
    [SerializeField] private GameObject selectStarterButtonLinks;
    [SerializeField] private GameObject selectStarterButtonRechts;
    [SerializeField] private GameObject wrongAnswerDuelBtn;
    [SerializeField] private GameObject closeDuelBtn;

    [SerializeField] private TMP_InputField customQuestionAudio;
    [SerializeField] private TMP_InputField customAnswerAudio;

    /// <summary>
    /// True while the server accepts a buzz; the first accepted BuzzerCMD clears it.
    /// </summary>
    private bool buzzerFrei;
    /// <summary>
    /// Index of the player whose buzz was accepted; Correct and Incorrect score this player.
    /// </summary>
    private int buzzered;
    /// <summary>
    /// Index into playerNames, advanced once for each newly opened tile.
    /// </summary>
    private int caller;

    /// <summary>
    /// Stays -1 until the host picks a duel in the setup panel.
    /// </summary>
    private int choosenDuel;
    /// <summary>
    /// Holds at most two player indices: index 0 is shown on the left and index 1 on the right.
    /// </summary>
    private List<int> choosenDuelPlayers;
    private List<PlayerDuellItemScript> playerDuelSelected;

    /// <summary>
    /// Index of the last revealed lineup entry, or -1 before any entry is revealed.
    /// </summary>
    private int currLineup;
    private List<TMP_Text> lineups;
    /// <summary>
    /// Stake of the running duel, non-negative and nonzero once StartDuel accepted it.
    /// </summary>
    private int duelEinsatz;

    /// <summary>
    /// Per-player lock flags indexed by player, recreated all false for each tile in QuestionClick;
    /// a locked player's buzz is ignored.
    /// </summary>
    private bool[] buzzerGesperrt;

    #endregion

    #region Lobby

    /// <summary>
    /// The server instance goes straight to the host lobby and lists boards. A player instance
    /// first asks the server whether a game is already running and then shows the name input.
    /// </summary>
    private void Start()
    {
        playerLobbyText.text = "";
        if (isServer)
        {
            nameInputFeld.SetActive(false);
            hostLobbyUI.SetActive(true);
            LoadDirectories();
        }
        else
        {
            GetStartedCMD();
            hostLobbyUI.SetActive(false);
            nameInputFeld.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles the panel and recomputes both volumes as master percent times channel percent. For
    /// example, master 80 and music 50 give 0.8 × 0.5 = 0.4.
    /// </summary>
    public void OpenSettingsPanel()
    {
        settingsPanel.SetActive(!settingsPanel.activeSelf);

        audioSource.volume = settingsScript.settingsData.masterVolume / 100f * (settingsScript.settingsData.musicVolume / 100f);
        soundSource.volume = settingsScript.settingsData.masterVolume / 100f * (settingsScript.settingsData.soundVolume / 100f);
    }
    /// <summary>
    /// This toggles again, so it hides the panel only when the panel is open.
    /// </summary>
    public void CloseSettings()
    {
        OpenSettingsPanel();
    }

    /// <summary>
    /// Lets the user pick a folder and hands the chosen path to LoadBoard.
    /// </summary>
    public void UploadBoard()
    {
        AnotherFileBrowser.Windows.BrowserProperties bp = new AnotherFileBrowser.Windows.BrowserProperties();
        bp.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
        bp.filterIndex = 0;
        new AnotherFileBrowser.Windows.FileBrowser().OpenFolderBrowser(bp, path =>
        {
            LoadBoard(path);
        });
    }
    /// <summary>
    /// Reads the board at the path, then every question under the key Q-column-row for all columns
    /// and rows, and every duel by index, all through BoardSaver. Returns with nothing listed when
    /// BoardSaver gives null. Afterwards the server adds the board to its list, and a player turns
    /// the lobby board name white when it matches the name the host selected.
    /// </summary>
    private void LoadBoard(string _path)
    {
        Board _board = BoardSaver.LoadBoard(_path);
        if (_board == null) return;

        List<Question> _questions = new List<Question>();
        List<Duel> _duels = new List<Duel>();

        for (int _col = 0; _col < _board.categorieNames.Length; _col++)
        {
            for (int _row = 0; _row < _board.rows; _row++)
            {
                _questions.Add(BoardSaver.LoadQuestion("Q-" + _col + "-" + _row));
            }
        }

        for (int _i = 0; _i < _board.duels; _i++)
        {
            _duels.Add(BoardSaver.LoadDuel(_i));
        }

        // Every read has finished before the first save writes the board, then all questions, then
        // all duels.
        BoardSaver.SaveBoard(_board);
        for (int _i = 0; _i < _questions.Count; _i++)
        {
            BoardSaver.SaveQuestion(_questions[_i]);
        }

        for (int _i = 0; _i < _board.duels; _i++)
        {
            BoardSaver.SaveDuel(_duels[_i]);
        }

        if (isServer)
        {
            GameObject boardItem = Instantiate(boardItemPrefab, boardItemHolder);
            boardItem.GetComponent<BoardItemScript>().SetUp(_board.boardName, Color.white);
        }
        else
        {
            if (playerLobbyText.text == _board.boardName) playerLobbyText.color = Color.white;
        }
    }

    /// <summary>
    /// A joining player calls this from Start; Mirror fills in sender, so the answer goes only to
    /// that connection.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void GetStartedCMD(NetworkConnectionToClient sender = null)
    {
        GetStartedTRPC(sender, started);
    }
    [TargetRpc]
    private void GetStartedTRPC(NetworkConnection target, bool _started)
    {
        // When a game is already in progress, the late joiner is sent back to scene 0.
        if(_started) SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Lists each subfolder of Boards under persistentDataPath whose board loads and is marked
    /// finished; boards that are not finished are skipped.
    /// </summary>
    private void LoadDirectories()
    {
        string[] dirs = System.IO.Directory.GetDirectories(Application.persistentDataPath + "/Boards");
        for(int i = 0; i < dirs.Length; i++)
        {
            Board _board = BoardSaver.LoadBoard(dirs[i]);
            if (_board != null && _board.finished)
            {
                GameObject boardItem = Instantiate(boardItemPrefab, boardItemHolder);
                boardItem.GetComponent<BoardItemScript>().SetUp(_board.boardName, Color.white);
            }
        }
    }

    /// <summary>
    /// Hides the input and starts the join handshake; myName is kept until PlayerJoinTRPC sends it
    /// on.
    /// </summary>
    public void SubmitName()
    {
        nameInputFeld.SetActive(false);

        myName = nameInput.text;

        PlayerJoinCMD();
    }

    /// <summary>
    /// Replies only to the joining connection, sending the names the server knows so far and the
    /// host's current board choice.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void PlayerJoinCMD(NetworkConnectionToClient sender = null)
    {
        PlayerJoinTRPC(sender, playerNames.ToArray(), currBoardName);
    }

    /// <summary>
    /// The joiner takes the number of existing names as its own index, rebuilds its lobby list and
    /// zero scores from the server's list, and then announces its name. PlayerJoinedRPC appends
    /// that name on every peer, this one included, so the name lands at index playerID. With two
    /// players already present, the new player gets index 2.
    /// </summary>
    [TargetRpc]
    private void PlayerJoinTRPC(NetworkConnection target, string[] _namen, string _currBoardName)
    {
        playerID = _namen.Length;
        // Unity defers Destroy to the end of the frame, so children keep their positions while
        // this loop walks them by index.
        for (int i = 0; i < playerLobbyItemHolder.childCount; i++) Destroy(playerLobbyItemHolder.GetChild(i).gameObject);
        playerNames.Clear();
        playerPunkte.Clear();
        for (int i = 0; i < playerID; i++)
        {
            GameObject nameItem = Instantiate(playerLobbyItemPrefab, playerLobbyItemHolder);
            nameItem.GetComponent<PlayerItemScript>().nameText.text = _namen[i];

            playerNames.Add(_namen[i]);
            playerPunkte.Add(0);
        }

        playerLobbyText.text = _currBoardName;
        // The board name turns white only when a folder with that name exists locally and the name
        // resolves inside Boards; red tells the player the board is missing.
        if (IsInsideBoards(_currBoardName) && System.IO.Directory.Exists(Application.persistentDataPath + "/Boards/" + _currBoardName)) playerLobbyText.color = Color.white;
        else playerLobbyText.color = Color.red;

        PlayerJoinedCMD(myName);
    }

    /// <summary>
    /// Resolves Boards plus the name to a full path and accepts it only when it still begins with
    /// the Boards root. Both paths end with a separator, so a sibling folder cannot pass as a
    /// prefix: ../Boards2/x resolves outside Boards and returns false. Any exception during path
    /// resolution counts as outside.
    /// </summary>
    private static bool IsInsideBoards(string _name)
    {
        try
        {
            string _root = System.IO.Path.GetFullPath(Application.persistentDataPath + "/Boards").TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string _full = System.IO.Path.GetFullPath(_root + _name);
            if (!_full.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) _full += System.IO.Path.DirectorySeparatorChar;
            return _full.StartsWith(_root, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Relays a new player's name to everyone, so every peer appends it at the same index.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void PlayerJoinedCMD(string _name)
    {
        PlayerJoinedRPC(_name);
    }
    /// <summary>
    /// Appends the name with a zero score and adds a lobby entry. The append order must match the
    /// playerID each player computed in PlayerJoinTRPC.
    /// </summary>
    [ClientRpc]
    private void PlayerJoinedRPC(string _name)
    {
        playerNames.Add(_name);
        playerPunkte.Add(0);

        GameObject nameItem = Instantiate(playerLobbyItemPrefab, playerLobbyItemHolder);
        nameItem.GetComponent<PlayerItemScript>().nameText.text = _name;
    }

    /// <summary>
    /// The host keeps the choice for StartGame and for later joiners, and sends it to the connected
    /// players.
    /// </summary>
    public void BoardClick(string name)
    {
        currBoardName = name;
        BoardClickRPC(name);
    }
    [ClientRpc]
    private void BoardClickRPC(string _name)
    {
        // The host already shows its own board list, so only players display the chosen name.
        if (isServer) return;

        playerLobbyText.text = _name;
        if (IsInsideBoards(_name) && System.IO.Directory.Exists(Application.persistentDataPath + "/Boards/" + _name)) playerLobbyText.color = Color.white;
        else playerLobbyText.color = Color.red;
    }

    /// <summary>
    /// Needs a selected board. Each joker count is parsed from its input and made non-negative, so
    /// -2 becomes 2. A non-numeric entry makes int.Parse throw before anything is sent. Setting
    /// started turns away later joiners.
    /// </summary>
    public void StartGame()
    {
        if (currBoardName == "") return;

        for (int i = 0; i < joker.Length; i++)
        {
            joker[i] = Mathf.Abs(int.Parse(jokerInputs[i].text));
        }

        started = true;
        StartGameRPC(currBoardName, joker);
    }
    /// <summary>
    /// Every peer, host included, loads the board and all its questions and duels by name from its
    /// own Boards folder; a peer without that folder returns to scene 0. After loading, the host
    /// builds the host view and players build the player view, and each then reports ready.
    /// </summary>
    [ClientRpc]
    private void StartGameRPC(string _currBoardName, int[] _joker)
    {
        lobbyPanel.SetActive(false);
        loadingScreen.SetActive(true);

        if (!IsInsideBoards(_currBoardName) || !System.IO.Directory.Exists(Application.persistentDataPath + "/Boards/" + _currBoardName))
        {
            SceneManager.LoadScene(0);
            return;
        }
        board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/" + _currBoardName);

        questions = new List<List<Question>>();
        duels = new List<Duel>();

        for (int _col = 0; _col < board.categorieNames.Length; _col++)
        {
            questions.Add(new List<Question>());
            for (int _row = 0; _row < board.rows; _row++)
            {
                questions[_col].Add(BoardSaver.LoadQuestion("Q-" + _col + "-" + _row));
            }
        }
        for (int _i = 0; _i < board.duels; _i++)
        {
            duels.Add(BoardSaver.LoadDuel(_i));
        }

        joker = _joker;

        if (!isServer)
        {
            playerPanel.SetActive(true);
            SetUpPlayer();
        }
        else
        {
            hostPanel.SetActive(true);
            SetUpHost();
        }
    }

    /// <summary>
    /// Builds the host grid, with a header plus one button per row in each column, and one host
    /// player item per name that holds the score input and joker counts.
    /// </summary>
    private void SetUpHost()
    {
        int col = board.categorieNames.Length;
        int row = board.rows;

        questionAnswered = new bool[col, row];

        // The grid fills 1300 by 700 units. Cells take col+0.5 widths, and the spare half cell is
        // split over the col-1 gaps. With 5 columns, cells are 1300/5.5 ≈ 236.4 and gaps 1300/44 ≈
        // 29.5, so 5×236.4 + 4×29.5 = 1300. Vertically there are row+1 cells counting the header,
        // plus row gaps. With 5 rows, 6×107.7 + 5×10.8 ≈ 700. A single column gets no horizontal
        // gap.
        hostBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1300 / (col + 0.5f), 700 / (row + 1.5f));
        hostBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(col > 1 ? 1300 / ((col + 0.5f) * (col - 1) * 2f) : 0, 700 / ((row + 1.5f) * row * 2f));

        boardButtonScripts = new List<List<BoardButtonScript>>();
        for (int _col = 0; _col < col; _col++)
        {
            boardButtonScripts.Add(new List<BoardButtonScript>());
            HeaderButtonScript header = Instantiate(headerPrefab, hostBoardHolder).GetComponent<HeaderButtonScript>();
            header.background.color = Color.white;
            header.nameText.text = board.categorieNames[_col];
            header.collum = _col;

            for (int _row = 0; _row < row; _row++)
            {
                BoardButtonScript button = Instantiate(questionPrefab, hostBoardHolder).GetComponent<BoardButtonScript>();
                boardButtonScripts[_col].Add(button);

                button.background.color = questionActiveColor;
                button.wertTxt.text = questions[_col][_row].wert.ToString();

                button.collum = _col;
                button.row = _row;
            }
        }

        for (int _i = 0; _i < playerNames.Count; _i++)
        {
            PlayerItemScript playerItem = Instantiate(playerHostItemPrefab, playerHostItemHolder).GetComponent<PlayerItemScript>();
            playerItems.Add(playerItem);

            for (int j = 0; j < joker.Length; j++)
            {
                playerItem.hostJokerAnz[j].text = joker[j].ToString();
            }

            playerItem.playerIndex = _i;

            playerItem.nameText.text = playerNames[_i];
            playerItem.punkteInput.text = playerPunkte[_i].ToString();
        }

        SendReadyCMD();
    }
    /// <summary>
    /// Builds the same grid as the host, on a 1500 by 750 area. Player items show a joker icon with
    /// a count such as 2x only for kinds whose count is above zero.
    /// </summary>
    private void SetUpPlayer()
    {
        int col = board.categorieNames.Length;
        int row = board.rows;

        playerBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1500 / (col + 0.5f), 750 / (row + 1.5f));
        playerBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(col > 1 ? 1500 / ((col + 0.5f) * (col - 1) * 2f) : 0, 750 / ((row + 1.5f) * row * 2f));

        boardButtonScripts = new List<List<BoardButtonScript>>();
        for (int _col = 0; _col < col; _col++)
        {
            boardButtonScripts.Add(new List<BoardButtonScript>());
            HeaderButtonScript header = Instantiate(headerPrefab, playerBoardHolder).GetComponent<HeaderButtonScript>();
            header.background.color = Color.white;
            header.nameText.text = board.categorieNames[_col];
            header.collum = _col;

            for (int _row = 0; _row < row; _row++)
            {
                BoardButtonScript button = Instantiate(questionPrefab, playerBoardHolder).GetComponent<BoardButtonScript>();
                boardButtonScripts[_col].Add(button);

                button.background.color = questionActiveColor;
                button.wertTxt.text = questions[_col][_row].wert.ToString();

                button.collum = _col;
                button.row = _row;
            }
        }

        for (int _i = 0; _i < playerNames.Count; _i++)
        {
            PlayerItemScript playerItem = Instantiate(playerItemPrefab, playerItemHolder).GetComponent<PlayerItemScript>();
            playerItems.Add(playerItem);

            for (int j = 0; j < joker.Length; j++)
            {
                if(joker[j] > 0)
                {
                    playerItem.joker[j].SetActive(true);
                    playerItem.jokerAnz[j].text = joker[j].ToString() + "x";
                }
            }

            playerItem.playerIndex = _i;

            playerItem.nameText.text = playerNames[_i];
            playerItem.punkte.text = playerPunkte[_i].ToString();
        }

        SendReadyCMD();
    }

    /// <summary>
    /// The host and each player call this once after building their view. The loading screen closes
    /// when the count exceeds the number of players: with 3 players that is the fourth call,
    /// counting the host's. The counter then resets for reuse.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void SendReadyCMD()
    {
        ready++;
        if (ready > playerNames.Count)
        {
            ready = 0;
            ReadyRPC();
        }
    }

    [ClientRpc]
    private void ReadyRPC()
    {
        loadingScreen.SetActive(false);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1 can
    /// come out.
    /// </summary>
    public void SelectRandomCaller()
    {
        int index = Random.Range(0, playerNames.Count);
        selectedCallerTxt.text = playerNames[index];
    }
    #endregion

    #region Fragen

    /// <summary>
    /// Host only: prepares the host question panel for the tile without showing anything to players
    /// yet. Buzzer locks are reset and the buzzer is opened, except for type 1 questions, which use
    /// typed answers and per-player give-points buttons instead. Type 2 questions list their lineup
    /// entries in red until they are revealed.
    /// </summary>
    public void QuestionClick(int collum, int row)
    {
        if (isServer == false) return;

        AllShowBtns.SetActive(false);
        endQuestionBtn.SetActive(false);
        decideCorrectness.SetActive(false);
        showAnswerTextBtn.SetActive(true);
        closeQuestionBtn.SetActive(true);
        showQuestionPanelBtn.SetActive(true);

        currCol = collum;
        currRow = row;
        currQuestion = questions[collum][row];
        if (currQuestion.gold) hostQuestionBackground.color = questionGoldenColor;
        else hostQuestionBackground.color = questionActiveColor;

        hostCategorieTxt.text = board.categorieNames[collum];
        hostWertTxt.text = currQuestion.wert.ToString();

        buzzerGesperrt = new bool[playerNames.Count];
        currLineup = -1;
        buzzerFrei = true;
        lineups = new List<TMP_Text>();
        for (int _i = 0; _i < hostLineupHolder.childCount; _i++)
        {
            Destroy(hostLineupHolder.GetChild(_i).gameObject);
        }

        if (currQuestion.type == 1)
        {
            buzzerFrei = false;
            for (int _i = 0; _i < playerNames.Count; _i++)
            {
                playerItems[_i].givePointsBtn.SetActive(true);
            }
        }

        if(currQuestion.type == 2)
        {
            showNewLineupBtn.SetActive(true);
            for (int _i = 0; _i < currQuestion.lineup.Length; _i++)
            {
                TMP_Text txt = Instantiate(lineupPrefab, hostLineupHolder).GetComponent<TMP_Text>();
                txt.text = currQuestion.lineup[_i];
                txt.color = Color.red;
                lineups.Add(txt);
            }
        }
        else showNewLineupBtn.SetActive(false);

        hostFrageTxt.text = currQuestion.question;
        if(string.IsNullOrEmpty(currQuestion.question))
        {
            hostFrageTxt.gameObject.SetActive(false);
            showQuestionTextBtn.SetActive(false);
        }
        else
        {
            hostFrageTxt.gameObject.SetActive(true);
            showQuestionTextBtn.SetActive(true);
        }

        hostAntwortTXT.text = currQuestion.answer;

        StopAudioBtn.SetActive(false);
        // A media button is shown only when its mediaSize entry is above zero: index 0 is the
        // question image, 1 the question audio, 2 the answer image and 3 the answer audio.
        if (currQuestion.mediaSize[0] > 0)
        {
            showQuestionImageBtn.SetActive(true);
            questionTexture = new Texture2D(1, 1);
            questionTexture.LoadImage(currQuestion.image);
            // The image is first fitted to width 1000. If that leaves it at most 250 high, that
            // size is kept; otherwise it is fitted to height 500. A 2000×400 image becomes
            // 1000×200, while an 800×600 image would be 1000×750, so it becomes about 667×500.
            float ratio = 1000f / questionTexture.width;
            if(questionTexture.height * ratio <= 250f)
            {
                hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, questionTexture.height * ratio);
            }
            else
            {
                hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(questionTexture.width * (500f / questionTexture.height), 500);
            }
            hostQuestionImage.gameObject.SetActive(true);
            hostQuestionImage.texture = questionTexture;
        }
        else
        {
            showQuestionImageBtn.SetActive(false);
            hostQuestionImage.gameObject.SetActive(false);
        }

        if (currQuestion.mediaSize[1] > 0)
        {
            playQuestionSoundBtns.SetActive(true);
            questionAudio = WavUtility.ToAudioClip(currQuestion.audio);
            StopAudioBtn.SetActive(true);
        }
        else playQuestionSoundBtns.SetActive(false);

        if (currQuestion.mediaSize[2] > 0)
        {
            showAnswerImageBtn.SetActive(true);
            answerTexture = new Texture2D(1, 1);
            answerTexture.LoadImage(currQuestion.answerImage);
        }
        else showAnswerImageBtn.SetActive(false);

        if (currQuestion.mediaSize[3] > 0)
        {
            playAnswerSoundBtns.SetActive(true);
            answerAudio = WavUtility.ToAudioClip(currQuestion.answerAudio);
            StopAudioBtn.SetActive(true);
        }
        else playAnswerSoundBtns.SetActive(false);

        hostBoardPanel.SetActive(false);
        hostQuestionPanel.SetActive(true);
    }
    /// <summary>
    /// Opens the question for players. A tile opened for the first time raises the question count
    /// and moves the caller to the next player, wrapping to 0, so with 3 players the caller runs 1,
    /// 2, 0, 1. Reopening an answered tile changes neither value.
    /// </summary>
    public void ShowQuestionPanel()
    {
        if (!questionAnswered[currCol, currRow])
        {
            question++;
            caller++;
            if (caller >= playerNames.Count) caller = 0;
            selectedCallerTxt.text = playerNames[caller];
        }

        showQuestionPanelBtn.SetActive(false);
        AllShowBtns.SetActive(true);
        endQuestionBtn.SetActive(true);
        closeQuestionBtn.SetActive(false);
        ShowQuestionPanelRPC(currCol, currRow);
    }

    /// <summary>
    /// Every instance switches player items to the active buzzer color unless the question is type
    /// 1. Players then record the tile as their current question, clear old lineup entries, and
    /// hide the question text, image and answer until the host reveals them.
    /// </summary>
    [ClientRpc]
    private void ShowQuestionPanelRPC(int _col, int _row)
    {
        if(questions[_col][_row].type != 1)
        {
            for (int _i = 0; _i < playerNames.Count; _i++)
            {
                playerItems[_i].background.color = buzzerActive;
            }
        }

        if (isServer) return;

        frageTxt.gameObject.SetActive(false);
        questionImage.gameObject.SetActive(false);
        antwortObj.SetActive(false);

        currCol = _col;
        currRow = _row;
        currQuestion = questions[_col][_row];
        if (currQuestion.gold) playerQuestionBackground.color = questionGoldenColor;
        else playerQuestionBackground.color = questionActiveColor;

        categorieTxt.text = board.categorieNames[_col];
        wertTxt.text = currQuestion.wert.ToString();

        for (int _i = 0; _i < lineupHolder.childCount; _i++)
        {
            Destroy(lineupHolder.GetChild(_i).gameObject);
        }

        if (currQuestion.type == 1)
        {
            buzzer.gameObject.SetActive(false);
            inputField.gameObject.SetActive(true);

            inputField.text = "";
        }
        else
        {
            buzzer.gameObject.SetActive(true);
            inputField.gameObject.SetActive(false);

            buzzer.color = buzzerActive;
        }

        boardPanel.SetActive(false);
        questionPanel.SetActive(true);
    }

    /// <summary>
    /// Returns the host to the board and shows the double marker once the question count reaches
    /// the board size minus doubleForLast. On a 5×5 board with doubleForLast 5, the marker appears
    /// when the 20th question closes. GivePoints, Correct and Incorrect test with greater-than, so
    /// they double from the 21st question on.
    /// </summary>
    public void CloseQuestion()
    {
        hostQuestionPanel.SetActive(false);
        hostBoardPanel.SetActive(true);

        if (question >= board.categorieNames.Length * board.rows - board.doubleForLast) hostDoubleImage.SetActive(true);
        else hostDoubleImage.SetActive(false);

        CloseQuestionRPC(questionAnswered[currCol, currRow], question);
    }
    /// <summary>
    /// Every instance greys the tile only if the host ended it with EndQuestion; a tile closed
    /// without ending keeps its color. Player instances also update their double marker from the
    /// host's count.
    /// </summary>
    [ClientRpc]
    private void CloseQuestionRPC(bool _answered, int _question)
    {
        audioSource.Stop();
        if (_answered)
        {
            boardButtonScripts[currCol][currRow].background.color = questionInactiveColor;
        }
        for (int _i = 0; _i < playerNames.Count; _i++)
        {
            playerItems[_i].givePointsBtn.SetActive(false);
        }

        if (isServer) return;

        if (_question >= board.categorieNames.Length * board.rows - board.doubleForLast) doubleImage.SetActive(true);
        else doubleImage.SetActive(false);

        questionPanel.SetActive(false);
        boardPanel.SetActive(true);
    }

    #endregion

    #region Duelle

    /// <summary>
    /// Opens duel setup on the host, clearing earlier selections and rebuilding the duel and player
    /// lists. Each duel is labelled with the category and value of the board tile it refers to.
    /// </summary>
    public void DuelClick()
    {
        choosenDuel = -1;
        choosenDuelPlayers = new List<int>();
        playerDuelSelected = new List<PlayerDuellItemScript>();
        foreach (Transform _holder in new[] { duelHolder, playerDuelHolder, playerDuelSelectedHolder })
            for (int _i = 0; _i < _holder.childCount; _i++) Destroy(_holder.GetChild(_i).gameObject);
        for (int _i = 0; _i < duels.Count; _i++)
        {
            DuelItemScript duelItem = Instantiate(duelItemPrefab, duelHolder).GetComponent<DuelItemScript>();
            duelItem.duellName.text = board.categorieNames[duels[_i].collum] + ": " + questions[duels[_i].collum][duels[_i].row].wert.ToString();
            duelItem.duellIndex = _i;
        }

        for (int _i = 0; _i < playerNames.Count; _i++)
        {
            PlayerDuellItemScript playerItem = Instantiate(playerDuelItemPrefab, playerDuelHolder).GetComponent<PlayerDuellItemScript>();
            playerItem.playerName.text = playerNames[_i];
            playerItem.playerIndex = _i;
        }

        hostDuelPlayPanel.SetActive(false);
        hostDuelSettingsPanel.SetActive(true);

        hostBoardPanel.SetActive(false);
        hostDuelPanel.SetActive(true);
    }
    public void SelectDuel(int _duel)
    {
        choosenDuel = _duel;

        duelNameTxt.text = board.categorieNames[duels[_duel].collum] + ": " + questions[duels[_duel].collum][duels[_duel].row].wert.ToString();
    }

    /// <summary>
    /// Keeps up to two distinct players in selection order. A repeated pick is ignored, and a third
    /// pick drops the oldest, so picking A, B, then C leaves B on the left and C on the right.
    /// </summary>
    public void SelectDuelPlayer(int _player)
    {
        if (choosenDuelPlayers.Contains(_player)) return;
        if(choosenDuelPlayers.Count >= 2)
        {
            Destroy(playerDuelSelected[0].gameObject);
            playerDuelSelected.RemoveAt(0);
            choosenDuelPlayers.RemoveAt(0);
        }

        choosenDuelPlayers.Add(_player);
        PlayerDuellItemScript playerItem = Instantiate(playerDuelSelectedItemPrefab, playerDuelSelectedHolder).GetComponent<PlayerDuellItemScript>();
        playerItem.playerName.text = playerNames[_player];
        playerDuelSelected.Add(playerItem);
    }

    /// <summary>
    /// Needs a chosen duel, two players and a nonzero stake. The stake is taken as an absolute
    /// value, and a non-numeric stake makes int.Parse throw. The host gets every phrase as a
    /// revealable item, while players get empty slots through StartDuelRPC.
    /// </summary>
    public void StartDuel()
    {
        if (choosenDuel < 0 || choosenDuelPlayers.Count < 2) return;

        duelEinsatz = Mathf.Abs(int.Parse(duelEinsatzInput.text));
        if (duelEinsatz == 0) return;

        for (int _i = 0; _i < hostDuelAnswerHolder.childCount; _i++)
        {
            Destroy(hostDuelAnswerHolder.GetChild(_i).gameObject);
        }

        hostDuelQuestion.text = duels[choosenDuel].question;
        for (int _i = 0; _i < duels[choosenDuel].phrases.Length; _i++)
        {
            DuelAntwortItemScript antwortItem = Instantiate(hostDuelAnswerPrefab, hostDuelAnswerHolder).GetComponent<DuelAntwortItemScript>();
            antwortItem.antwortText.text = duels[choosenDuel].phrases[_i];
            antwortItem.antwortIndex = _i;
        }

        hostDuelPlayerLinks.color = buzzerDeactive;
        hostDuelPlayerRechts.color = buzzerDeactive;

        hostDuelPlayerLinksTxt.text = playerNames[choosenDuelPlayers[0]];
        hostDuelPlayerRechtsTxt.text = playerNames[choosenDuelPlayers[1]];

        selectStarterButtonLinks.SetActive(true);
        selectStarterButtonRechts.SetActive(true);
        wrongAnswerDuelBtn.SetActive(true);
        closeDuelBtn.SetActive(false);

        hostDuelSettingsPanel.SetActive(false);
        hostDuelPlayPanel.SetActive(true);

        StartDuelRPC(choosenDuel, choosenDuelPlayers[0], choosenDuelPlayers[1]);
    }
    /// <summary>
    /// Clears duelOver on every instance before the host's early return, because RevealAnswer on
    /// the host reads it.
    /// </summary>
    [ClientRpc]
    private void StartDuelRPC(int _duel, int _player1, int _player2)
    {
        duelOver = false;

        if (isServer) return;

        duelPlayerLinks.color = buzzerDeactive;
        duelPlayerRechts.color = buzzerDeactive;

        duelPlayerLinksTxt.text = playerNames[_player1];
        duelPlayerRechtsTxt.text = playerNames[_player2];

        // Removes slots left from an earlier duel; the list is still null before the first duel.
        if (duelAntwortListe != null)
        {
            for (int _i = 0; _i < duelAntwortListe.Count; _i++)
            {
                Destroy(duelAntwortListe[_i].gameObject);
            }
        }

        choosenDuel = _duel;
        duelAntwortListe = new List<TMP_Text>();

        duelQuestion.text = duels[_duel].question;
        for (int _i = 0; _i < duels[_duel].phrases.Length; _i++)
        {
            duelAntwortListe.Add(Instantiate(duelAnswerPrefab, duelAnswerHolder).GetComponent<TMP_Text>());
        }

        duelPanel.SetActive(true);
    }

    /// <summary>
    /// Passing true gives the first turn to the left player; the highlighted side is always the one
    /// on turn.
    /// </summary>
    public void SelectStarter(bool _links)
    {
        duelErsterDran = _links;
        if (duelErsterDran)
        {
            hostDuelPlayerLinks.color = buzzerPressed;
            hostDuelPlayerRechts.color = buzzerDeactive;
        }
        else
        {
            hostDuelPlayerLinks.color = buzzerDeactive;
            hostDuelPlayerRechts.color = buzzerPressed;
        }

        selectStarterButtonLinks.SetActive(false);
        selectStarterButtonRechts.SetActive(false);

        SelectStarterRPC(_links);
    }
    [ClientRpc]
    private void SelectStarterRPC(bool _links)
    {
        if (isServer) return;

        duelErsterDran = _links;
        if (duelErsterDran)
        {
            duelPlayerLinks.color = buzzerPressed;
            duelPlayerRechts.color = buzzerDeactive;
        }
        else
        {
            duelPlayerLinks.color = buzzerDeactive;
            duelPlayerRechts.color = buzzerPressed;
        }
    }

    /// <summary>
    /// While the duel runs, each revealed phrase counts as a correct answer and passes the turn to
    /// the other side. After the duel has ended, phrases are only revealed, with no turn change and
    /// no sound.
    /// </summary>
    public void RevealAnswer(int _index)
    {
        if (!duelOver)
        {
            // The RPC repeats this toggle on players, so host and players stay in step only
            // because both start from the same SelectStarter value.
            duelErsterDran = !duelErsterDran;
            if (duelErsterDran)
            {
                hostDuelPlayerLinks.color = buzzerPressed;
                hostDuelPlayerRechts.color = buzzerDeactive;
            }
            else
            {
                hostDuelPlayerLinks.color = buzzerDeactive;
                hostDuelPlayerRechts.color = buzzerPressed;
            }
        }

        RevealAnswerRPC(_index);
    }
    [ClientRpc]
    private void RevealAnswerRPC(int _index)
    {
        if(!duelOver) PlayCorrectSound();

        if (isServer) return;

        if (!duelOver)
        {
            duelErsterDran = !duelErsterDran;
            if (duelErsterDran)
            {
                duelPlayerLinks.color = buzzerPressed;
                duelPlayerRechts.color = buzzerDeactive;
            }
            else
            {
                duelPlayerLinks.color = buzzerDeactive;
                duelPlayerRechts.color = buzzerPressed;
            }
        }

        duelAntwortListe[_index].text = duels[choosenDuel].phrases[_index];
    }

    /// <summary>
    /// The player on turn loses the stake to the other player, and the winner is highlighted. With
    /// a stake of 100 and the left player on turn, left loses 100 and right gains 100. The score
    /// RPCs pass 0, so they play no sound; WrongAnswerDuelRPC plays it instead.
    /// </summary>
    public void WrongAnswerDuel()
    {
        if (!duelErsterDran)
        {
            hostDuelPlayerLinks.color = buzzerPressed;
            hostDuelPlayerRechts.color = buzzerDeactive;

            PunkteChangedRPC(choosenDuelPlayers[0], playerPunkte[choosenDuelPlayers[0]] + duelEinsatz, 0);
            PunkteChangedRPC(choosenDuelPlayers[1], playerPunkte[choosenDuelPlayers[1]] - duelEinsatz, 0);
        }
        else
        {
            hostDuelPlayerLinks.color = buzzerDeactive;
            hostDuelPlayerRechts.color = buzzerPressed;

            PunkteChangedRPC(choosenDuelPlayers[0], playerPunkte[choosenDuelPlayers[0]] - duelEinsatz, 0);
            PunkteChangedRPC(choosenDuelPlayers[1], playerPunkte[choosenDuelPlayers[1]] + duelEinsatz, 0);
        }

        wrongAnswerDuelBtn.SetActive(false);
        closeDuelBtn.SetActive(true);
        WrongAnswerDuelRPC();
    }
    [ClientRpc]
    private void WrongAnswerDuelRPC()
    {
        PlayIncorrectSound();
        // Setting this before the host returns stops further turn changes in RevealAnswer.
        duelOver = true;

        if (isServer) return;

        if (!duelErsterDran)
        {
            duelPlayerLinks.color = buzzerPressed;
            duelPlayerRechts.color = buzzerDeactive;
        }
        else
        {
            duelPlayerLinks.color = buzzerDeactive;
            duelPlayerRechts.color = buzzerPressed;
        }
    }

    /// <summary>
    /// Both players gain half the stake by integer division, so a stake of 101 gives each 50;
    /// nobody loses points.
    /// </summary>
    public void DrawDuel()
    {
        hostDuelPlayerLinks.color = buzzerPressed;
        hostDuelPlayerRechts.color = buzzerPressed;

        PunkteChangedRPC(choosenDuelPlayers[0], playerPunkte[choosenDuelPlayers[0]] + duelEinsatz / 2, 0);
        PunkteChangedRPC(choosenDuelPlayers[1], playerPunkte[choosenDuelPlayers[1]] + duelEinsatz / 2, 0);

        wrongAnswerDuelBtn.SetActive(false);
        closeDuelBtn.SetActive(true);
        DrawDuelRPC();
    }
    [ClientRpc]
    private void DrawDuelRPC()
    {
        duelOver = true;

        if (isServer) return;

        duelPlayerLinks.color = buzzerPressed;
        duelPlayerRechts.color = buzzerPressed;
    }

    /// <summary>
    /// Only the host's panels change here; no RPC is sent.
    /// </summary>
    public void CloseDuel()
    {
        hostDuelPanel.SetActive(false);

        hostBoardPanel.SetActive(true);
    }

    #endregion

    #region Player Interactions

    /// <summary>
    /// Sends this player's own index; the server decides whether the press counts.
    /// </summary>
    public void Buzzer()
    {
        BuzzerCMD(playerID);
    }

    /// <summary>
    /// The first press while the buzzer is open and the player is not locked wins. Clearing
    /// buzzerFrei makes later presses ignored until Incorrect or KeinAbzug reopens it. The host
    /// then sees the correct and incorrect buttons for that player.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void BuzzerCMD(int _playerID)
    {
        if (buzzerFrei && !buzzerGesperrt[_playerID])
        {
            buzzerFrei = false;
            BuzzerRPC(_playerID);
            buzzered = _playerID;
            decideCorrectness.SetActive(true);
        }
    }

    /// <summary>
    /// Every instance greys all player items and highlights the player who buzzed. Players also
    /// hide the question image and stop the audio, and the buzzing player sees the pressed color on
    /// their own buzzer.
    /// </summary>
    [ClientRpc]
    private void BuzzerRPC(int _playerID)
    {
        PlayBuzzerSound();

        for (int i = 0; i < playerNames.Count; i++)
        {
            playerItems[i].background.color = buzzerDeactive;
        }
        playerItems[_playerID].background.color = buzzerPressed;

        if (isServer) return;

        questionImage.gameObject.SetActive(false);
        audioSource.Stop();

        if (_playerID == playerID)
        {
            buzzer.color = buzzerPressed;
        }
        else
        {
            buzzer.color = buzzerDeactive;
        }
    }

    private void PlayBuzzerSound()
    {
        soundSource.PlayOneShot(buzzerSound);
    }

    /// <summary>
    /// Toggles one player's lock for the current tile; locks reset with the next QuestionClick.
    /// </summary>
    public void LockBuzzer(int _playerID)
    {
        buzzerGesperrt[_playerID] = !buzzerGesperrt[_playerID];

        LockBuzzerRPC(_playerID, buzzerGesperrt[_playerID]);
    }

    /// <summary>
    /// The item gets the active color only when this instance's buzzerFrei is true and the player
    /// is not locked.
    /// </summary>
    [ClientRpc]
    private void LockBuzzerRPC(int _playerID, bool _locked)
    {
        if (buzzerFrei && !_locked) playerItems[_playerID].background.color = buzzerActive;
        else playerItems[_playerID].background.color = buzzerDeactive;

        if (playerID == _playerID && !isServer)
        {
            if (buzzerFrei && !_locked) buzzer.color = buzzerActive;
            else buzzer.color = buzzerDeactive;
        }
    }

    /// <summary>
    /// Sends the player's current typed text to the server, which stores it in that player's host
    /// item; EndQuestion later collects it from there.
    /// </summary>
    public void ChangeTextFieldInput()
    {
        ChangeTextFieldInputCMD(playerID, inputField.text);
    }

    [Command(requiresAuthority = false)]
    private void ChangeTextFieldInputCMD(int _playerID, string _input)
    {
        playerItems[_playerID].schaetzAntwort.text = _input;
    }
    #endregion

    #region Host Interactions

    /// <summary>
    /// Hiding the button limits the reveal to one; players read the text from the current question
    /// set in ShowQuestionPanelRPC.
    /// </summary>
    public void ShowQuestionTxt()
    {
        showQuestionTextBtn.SetActive(false);

        ShowQuestionTxtRPC();
    }
    [ClientRpc]
    private void ShowQuestionTxtRPC()
    {
        if (isServer) return;

        frageTxt.gameObject.SetActive(true);

        frageTxt.text = currQuestion.question;
    }

    /// <summary>
    /// Reveals lineup entries in order. currLineup starts at -1, so with three entries the clicks
    /// reveal 0, 1 and 2, and the third click hides the button. The host's entry turns from red to
    /// black, and players get a new text line with that entry.
    /// </summary>
    public void ShowNextLineUp()
    {
        currLineup++;
        if (currLineup == currQuestion.lineup.Length - 1) showNewLineupBtn.SetActive(false);

        lineups[currLineup].color = Color.black;

        ShowNextLineUpRPC(currLineup);
    }
    [ClientRpc]
    private void ShowNextLineUpRPC(int _currLineup)
    {
        GameObject lineup = Instantiate(lineupPrefab, lineupHolder);
        lineup.GetComponent<TMP_Text>().text = currQuestion.lineup[_currLineup];
    }

    public void ShowAnswerTxt()
    {
        showAnswerTextBtn.SetActive(false);

        ShowAnswerTxtRPC();
    }

    [ClientRpc]
    private void ShowAnswerTxtRPC()
    {
        if (isServer) return;

        antwortObj.SetActive(true);

        antwortTXT.text = currQuestion.answer;
    }

    /// <summary>
    /// Shows the question image to players and offers the answer image in its place if the question
    /// has one. Players decode the image from their own local copy of the question.
    /// </summary>
    public void ShowQuestionImage()
    {
        showQuestionImageBtn.SetActive(false);
        if (currQuestion.mediaSize[2] > 0) showAnswerImageBtn.SetActive(true);

        ShowQuestionImageRPC();
    }
    [ClientRpc]
    private void ShowQuestionImageRPC()
    {
        if (isServer) return;

        questionTexture = new Texture2D(1, 1);
        questionTexture.LoadImage(currQuestion.image);
        questionImage.gameObject.SetActive(true);
        questionImage.texture = questionTexture;

        float ratio = 1000f / questionTexture.width;
        if (questionTexture.height * ratio <= 250f)
        {
            questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, questionTexture.height * ratio);
        }
        else
        {
            questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(questionTexture.width * (500f / questionTexture.height), 500);
        }
    }
    /// <summary>
    /// Shows the answer image on both host and players and offers the question image again, so the
    /// host can switch between the two.
    /// </summary>
    public void ShowAnswerImage()
    {
        answerTexture = new Texture2D(1, 1);
        answerTexture.LoadImage(currQuestion.answerImage);
        hostQuestionImage.gameObject.SetActive(true);
        hostQuestionImage.texture = answerTexture;

        float ratio = 1000f / answerTexture.width;
        if (answerTexture.height * ratio <= 250f)
        {
            hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, answerTexture.height * ratio);
        }
        else
        {
            hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(answerTexture.width * (500f / answerTexture.height), 500);
        }
        showAnswerImageBtn.SetActive(false);
        if (currQuestion.mediaSize[0] > 0) showQuestionImageBtn.SetActive(true);

        ShowAnswerImageRPC();
    }
    [ClientRpc]
    private void ShowAnswerImageRPC()
    {
        if (isServer) return;

        answerTexture = new Texture2D(1, 1);
        answerTexture.LoadImage(currQuestion.answerImage);
        questionImage.gameObject.SetActive(true);
        questionImage.texture = answerTexture;

        float ratio = 1000f / answerTexture.width;
        if (answerTexture.height * ratio <= 250f)
        {
            questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, answerTexture.height * ratio);
        }
        else
        {
            questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(answerTexture.width * (500f / answerTexture.height), 500);
        }
    }
    /// <summary>
    /// Only players hide the image; the host view is left as it is.
    /// </summary>
    public void HideImage()
    {
        HideImageRPC();
    }
    [ClientRpc]
    public void HideImageRPC()
    {
        if (isServer) return;

        questionImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// A length below 1 plays the whole clip; a length of 1 or more plays it and stops after that
    /// many seconds.
    /// </summary>
    public void PlayQuestionSound(float _length)
    {
        PlayQuestionSoundRPC(_length);
    }
    /// <summary>
    /// The custom length goes through float.Parse, which follows the current culture and throws on
    /// text that is not a number.
    /// </summary>
    public void PlayCustomQuestionSound()
    {
        PlayQuestionSoundRPC(float.Parse(customQuestionAudio.text));
    }
    /// <summary>
    /// Every instance, host included, stops the current audio and rebuilds the clip from the
    /// question's WAV data before playing it.
    /// </summary>
    [ClientRpc]
    private void PlayQuestionSoundRPC(float _length)
    {
        audioSource.Stop();
        questionAudio = WavUtility.ToAudioClip(currQuestion.audio);

        if (_length < 1)
        {
            audioSource.PlayOneShot(questionAudio);
        }
        else
        {
            StartCoroutine(PlayAudioFor(true, _length));
        }
    }
    public void PlayAnswerSound(float _length)
    {
        PlayAnswerSoundRPC(_length);
    }
    public void PlayCustomAnswerSound()
    {
        PlayAnswerSoundRPC(float.Parse(customAnswerAudio.text));
    }
    [ClientRpc]
    private void PlayAnswerSoundRPC(float _length)
    {
        audioSource.Stop();
        answerAudio = WavUtility.ToAudioClip(currQuestion.answerAudio);

        if (_length < 1)
        {
            audioSource.PlayOneShot(answerAudio);
        }
        else
        {
            StartCoroutine(PlayAudioFor(false, _length));
        }
    }
    /// <summary>
    /// Stopping the audio source also ends clips started with PlayOneShot, which is how the length
    /// cut takes effect.
    /// </summary>
    IEnumerator PlayAudioFor(bool _question, float _length)
    {
        if (_question) audioSource.PlayOneShot(questionAudio);
        else audioSource.PlayOneShot(answerAudio);

        yield return new WaitForSeconds(_length);

        audioSource.Stop();
    }
    public void StopAudio()
    {
        StopAudioRPC();
    }
    [ClientRpc]
    private void StopAudioRPC()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// Marks the tile answered, so CloseQuestion greys it and reopening it does not count again,
    /// and closes the buzzer. For type 1 questions, the typed answers collected on the host are
    /// sent to players in player order.
    /// </summary>
    public void EndQuestion()
    {
        questionAnswered[currCol, currRow] = true;
        buzzerFrei = false;

        if (currQuestion.type == 1)
        {
            string[] _antworten = new string[playerItems.Count];
            for (int i = 0; i < _antworten.Length; i++)
            {
                _antworten[i] = playerItems[i].schaetzAntwort.text;
            }
            EndSchaetzRPC(_antworten);
        }

        endQuestionBtn.SetActive(false);
        closeQuestionBtn.SetActive(true);
        EndQuestionRPC();
    }
    /// <summary>
    /// Players stop typing, see every player's answer, and get the give-points buttons on each
    /// player item.
    /// </summary>
    [ClientRpc]
    private void EndSchaetzRPC(string[] _antworten)
    {
        if (isServer) return;

        inputField.gameObject.SetActive(false);

        for (int i = 0; i < _antworten.Length; i++)
        {
            playerItems[i].givePointsBtn.SetActive(true);
            playerItems[i].schaetzAntwort.text = _antworten[i];
        }
    }
    [ClientRpc]
    private void EndQuestionRPC()
    {
        for (int i = 0; i < playerNames.Count; i++)
        {
            playerItems[i].background.color = buzzerDeactive;
        }

        if (isServer) return;

        buzzer.color = buzzerDeactive;
    }

    /// <summary>
    /// Sets the count shown on the host and sends it out; players hide the joker icon when the
    /// count reaches 0.
    /// </summary>
    public void ChangeJoker(int _playerIndex, int _jokerIndex, int _anz)
    {
        playerItems[_playerIndex].hostJokerAnz[_jokerIndex].text = _anz.ToString();
        JokerChangedRPC(_playerIndex, _jokerIndex, _anz);
    }
    [ClientRpc]
    private void JokerChangedRPC(int _playerIndex, int _jokerIndex, int _anz)
    {
        if (isServer) return;

        playerItems[_playerIndex].joker[_jokerIndex].SetActive(_anz > 0);
        playerItems[_playerIndex].jokerAnz[_jokerIndex].text = _anz.ToString() + "x";
    }

    /// <summary>
    /// Adds the question's value to the player, doubled once the question count exceeds the board
    /// size minus doubleForLast. Passing 1 makes the score RPC play the correct sound.
    /// </summary>
    public void GivePoints(int _playerId)
    {
        if(question > board.categorieNames.Length * board.rows - board.doubleForLast)
        {
            PunkteChangedRPC(_playerId, playerPunkte[_playerId] + (currQuestion.wert * 2), 1);
        }
        else
        {
            PunkteChangedRPC(_playerId, playerPunkte[_playerId] + currQuestion.wert, 1);
        }
    }

    /// <summary>
    /// Sets an absolute score as entered on the host, with no sound.
    /// </summary>
    public void PunkteChanged(int _playerIndex, int _punkte)
    {
        PunkteChangedRPC(_playerIndex, _punkte, 0);
    }
    /// <summary>
    /// Takes the new total, not a difference, so every caller adds to or subtracts from
    /// playerPunkte first. The sign of _plus picks the sound: above 0 correct, below 0 incorrect, 0
    /// none. The host shows scores in an editable input and players in a text label.
    /// </summary>
    [ClientRpc]
    public void PunkteChangedRPC(int _playerIndex, int _punkte, int _plus)
    {
        if (_plus > 0) PlayCorrectSound();
        if (_plus < 0) PlayIncorrectSound();

        playerPunkte[_playerIndex] = _punkte;
        if (isServer)
        {
            playerItems[_playerIndex].punkteInput.text = _punkte.ToString();
        }
        else
        {
            playerItems[_playerIndex].punkte.text = _punkte.ToString();
        }
    }

    private void PlayCorrectSound()
    {
        soundSource.PlayOneShot(correctSound);
    }
    private void PlayIncorrectSound()
    {
        soundSource.PlayOneShot(inCorrectSound);
    }

    /// <summary>
    /// Gives the buzzing player the value, doubled in the final phase, reveals the answer text to
    /// players and greys every buzzer. buzzerFrei stays false, so no one else can buzz on this
    /// question.
    /// </summary>
    public void Correct()
    {
        decideCorrectness.SetActive(false);

        if (question > board.categorieNames.Length * board.rows - board.doubleForLast)
        {
            PunkteChangedRPC(buzzered, playerPunkte[buzzered] + (currQuestion.wert * 2), 1);
        }
        else
        {
            PunkteChangedRPC(buzzered, playerPunkte[buzzered] + currQuestion.wert, 1);
        }

        ShowAnswerTxtRPC();
        CorrectRPC();
    }
    [ClientRpc]
    private void CorrectRPC()
    {
        PlayCorrectSound();

        for (int i = 0; i < playerNames.Count; i++)
        {
            playerItems[i].background.color = buzzerDeactive;
        }

        if (isServer) return;
        buzzer.color = buzzerDeactive;
    }
    /// <summary>
    /// Locks the buzzing player for this question and deducts the value times strafeMultiplier,
    /// doubled in the final phase and truncated to int: a value of 150 with multiplier 0.25 costs
    /// 37. The buzzer then reopens for players who are not locked.
    /// </summary>
    public void Incorrect()
    {
        decideCorrectness.SetActive(false);

        buzzerGesperrt[buzzered] = true;
        if (question > board.categorieNames.Length * board.rows - board.doubleForLast)
        {
            PunkteChangedRPC(buzzered, playerPunkte[buzzered] - (int)(currQuestion.wert * board.strafeMultiplier * 2), -1);
        }
        else
        {
            PunkteChangedRPC(buzzered, playerPunkte[buzzered] - (int)(currQuestion.wert * board.strafeMultiplier), -1);
        }

        buzzerFrei = true;
        IncorrectRPC(buzzerGesperrt);
    }
    /// <summary>
    /// Colors each player item from the server's lock array, so every instance shows the same lock
    /// state.
    /// </summary>
    [ClientRpc]
    private void IncorrectRPC(bool[] _buzzerGesperrt)
    {
        for (int i = 0; i < playerNames.Count; i++)
        {
            if (_buzzerGesperrt[i])
            {
                playerItems[i].background.color = buzzerDeactive;
            }
            else
            {
                playerItems[i].background.color = buzzerActive;
            }
        }

        if (isServer) return;

        if (_buzzerGesperrt[playerID])
        {
            buzzer.color = buzzerDeactive;
        }
        else
        {
            buzzer.color = buzzerActive;
        }
    }

    /// <summary>
    /// Reopens the buzzer with no deduction and no lock, so the same player may buzz again.
    /// </summary>
    public void KeinAbzug()
    {
        decideCorrectness.SetActive(false);

        buzzerFrei = true;
        IncorrectRPC(buzzerGesperrt);
    }

    #endregion

    public void CategorieClick(int collum)
    {

    }
}
