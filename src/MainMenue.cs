/*
 * Drives the main menu: it makes sure a Boards folder exists under persistent data, shows the app
 * version and toggles its panels. Hosting goes ahead only if at least one saved board loads and is
 * marked finished; it then shows the loading screen and asks the SteamLobby on the
 * NetworkManager-tagged object to create a lobby. Opening the join panel starts a lobby list
 * request. SteamLobby calls back into DestroyLobbies when the list arrives and into DisplayLobbies
 * once for each lobby data update, which adds a row only when the lobby's hostName equals a
 * friend's persona name. Spawned rows are tracked so the next listing can remove them.
 */
using System.Collections.Generic;
using System.IO;
using AnotherFileBrowser.Windows;
using Mirror;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenue : MonoBehaviour, IManager
{
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private GameObject joinPanel;
    [SerializeField] private GameObject settingsScreen;
    [SerializeField] private TMP_Text versionTXT;

    [SerializeField] private TMP_Text joinLoading;

    [SerializeField] private GameObject lobbyItemPrefab;
    [SerializeField] private Transform lobbyContainer;

    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated;
    /// <summary>
    /// Rows spawned by DisplayLobbies; DestroyLobbies empties it, and its count decides whether the
    /// "No Friend Lobbies" text is shown.
    /// </summary>
    private List<LobbyItemScript> lobbieEntries = new List<LobbyItemScript>();

    void Awake()
    {
        // Creating the folder up front lets HostGame list its subfolders without
        // Directory.GetDirectories throwing on a first run.
        if (!Directory.Exists(Application.persistentDataPath + "/Boards"))
            Directory.CreateDirectory(Application.persistentDataPath + "/Boards");

        versionTXT.text = "Version: " + Application.version;
    }

    public void OpenCreateScene()
    {
        SceneManager.LoadScene(2);
    }

    public void HostGame()
    {
        bool foundData = false;
        string[] boardFolders = Directory.GetDirectories(Application.persistentDataPath + "/Boards");

        // One finished board is enough, e.g. three folders where only one holds a finished board
        // still allows hosting.
        for (int i = 0; i < boardFolders.Length; i++) {
            Board board = BoardSaver.LoadBoard(boardFolders[i]);

            if (board != null && board.finished) {
                foundData = true;
            }
        }

        // With no finished board the method returns silently, without showing the loading screen
        // or contacting Steam.
        if (!foundData)
            return;

        loadingScreen.SetActive(true);
        GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<SteamLobby>().HostLobby();
    }

    public void OpenLobbies()
    {
        joinPanel.SetActive(true);
        joinLoading.text = "Loading...";
        GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<SteamLobby>().GetLobbiesList();
    }

    //update info
    public void DisplayLobbies(List<CSteamID> lobbyIDs, LobbyDataUpdate_t result)
    {
        joinLoading.text = "";

        //add retrived lobbies to UI
        for (int i = 0; i < lobbyIDs.Count; i++) {
            // Each LobbyDataUpdate_t concerns a single lobby, so only the matching ID is handled
            // on this call; the other lobbies are handled when their own updates arrive.
            if (lobbyIDs[i].m_SteamID == result.m_ulSteamIDLobby) {

                string data = SteamMatchmaking.GetLobbyData(lobbyIDs[i], "hostName");

                if (string.IsNullOrEmpty(data))
                    continue;

                Debug.Log(data);

                bool isFriend = false;
                // The friend test compares persona names as text against the stored hostName, not
                // Steam IDs, so any friend whose current name equals that string counts.
                for (int j = 0; j < SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll); j++) {

                    if (SteamFriends.GetFriendPersonaName(SteamFriends.GetFriendByIndex(j, EFriendFlags.k_EFriendFlagAll)) == data)
                        isFriend = true;
                }

                if (!isFriend)
                    continue;

                Debug.Log("Can Do");

                LobbyItemScript li = Instantiate(lobbyItemPrefab, lobbyContainer).GetComponent<LobbyItemScript>();
                li.lobbyID = lobbyIDs[i];
                li.nameText.text = SteamMatchmaking.GetLobbyData(lobbyIDs[i], "name");
                lobbieEntries.Add(li);
            }
        }

        // This is checked after every update, so the message can show while rows are still
        // arriving; the next call blanks it first.
        if (lobbieEntries.Count < 1)
            joinLoading.text = "No Friend Lobbies found...";

    }

    public void DestroyLobbies()
    {
        for (int i = 0; i < lobbieEntries.Count; i++) {
            Destroy(lobbieEntries[i].gameObject);
        }

        // Clearing after destroying keeps the list from holding references to destroyed rows.
        lobbieEntries.Clear();
    }

    public void CloseLobbyWindow()
    {
        joinPanel.SetActive(false);
    }

    public void JoinLobby()
    {
        // Only shows the loading screen; SteamLobby.JoinLobby calls this just before asking Steam
        // to join.
        loadingScreen.SetActive(true);
    }

    #region DownLoad QuizBoard
    public void UploadBoard()
    {
        BrowserProperties properties = new BrowserProperties();
        properties.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
        properties.filterIndex = 0;

        // The callback receives the chosen folder path and passes it to LoadBoard.
        new FileBrowser().OpenFolderBrowser(properties, path =>
        {
            LoadBoard(path);
        });
    }

    void LoadBoard(string _path)
    {
        Board _board = BoardSaver.LoadBoard(_path);

        // A null board means nothing could be loaded from that folder, so nothing is read or
        // saved.
        if (_board == null)
            return;

        List<Question> questions = new List<Question>();
        List<Duel> duels = new List<Duel>();

        // One question per category and row, keyed "Q-column-row"; e.g. 5 categories and 4 rows
        // give 20 loads, from Q-0-0 to Q-4-3.
        for (int i = 0; i < _board.categorieNames.Length; i++) {
            for (int j = 0; j < _board.rows; j++) {
                questions.Add(BoardSaver.LoadQuestion("Q-" + i + "-" + j));
            }
        }

        for (int i = 0; i < _board.duels; i++) {
            duels.Add(BoardSaver.LoadDuel(i));
        }

        // Everything is read before anything is written back.
        BoardSaver.SaveBoard(_board);

        for (int i = 0; i < questions.Count; i++) {
            BoardSaver.SaveQuestion(questions[i]);
        }

        for (int i = 0; i < _board.duels; i++) {
            BoardSaver.SaveDuel(duels[i]);
        }
    }
    #endregion

    public void OpenSettings()
    {
        // A plain toggle; CloseSettings reuses it, so calling CloseSettings while the panel is
        // hidden would show it.
        settingsScreen.SetActive(!settingsScreen.activeSelf);
    }

    public void QuestionClick(int collum, int row)
    {

    }

    public void CategorieClick(int collum)
    {

    }

    public void BoardClick(string name)
    {

    }

    public void CloseSettings()
    {
        OpenSettings();
    }
}
