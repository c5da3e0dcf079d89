// Was Unitys Szenen-Dateien halten: die Objekte der drei Szenen (0 Hauptmenue, 1 Spiel, 2 Editor)
using System.Reflection;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    //Startet das Spiel wie Unity: frische Welt, Szene 0
    public static void Launch(string _dataPath)
    {
        // Dropping every object and firing the reset handlers clears the stubs' static state, so a
        // second launch starts like the first.
        World.Reset();
        SteamLobby.Instance = null;
        Application.persistentDataPath = _dataPath;
        Application.version = typeof(Scenes).Assembly.GetName().Version.ToString(3);
        // The builders are indexed by scene number, and LoadScene(0) then runs MainMenu.
        SceneManager.builders[0] = MainMenu;
        SceneManager.builders[1] = Game;
        SceneManager.builders[2] = Editor;
        SceneManager.LoadScene(0);
    }

    static void MainMenu()
    {
        // The network object is kept across scene loads, so coming back to the menu must not
        // create a second one.
        if (GameObject.FindGameObjectWithTag("NetworkManager") == null)
        {
            GameObject net = new GameObject("NetworkManager") { tag = "NetworkManager" };
            net.AddComponent<NetworkManager>();
            net.AddComponent<SteamLobby>();
        }
        // The tag is how Program finds the current manager.
        MainMenue menu = new GameObject("Manager") { tag = "Manager" }.AddComponent<MainMenue>();
        Get<GameObject>(menu, "settingsScreen").AddComponent<SettingsScript>();
    }

    static void Game()
    {
        SpielManager spiel = new GameObject("Manager") { tag = "Manager" }.AddComponent<SpielManager>();
        // Serialized fields are filled with inactive blanks, so the panel visible at the start is
        // switched on here.
        Get<GameObject>(spiel, "lobbyPanel").SetActive(true);
        // AddComponent fills only fields that hold engine objects, so the colours a scene file
        // would set are assigned here.
        Set(spiel, "questionActiveColor", new Color(0.9f, 0.9f, 0.9f));
        Set(spiel, "questionInactiveColor", new Color(0.4f, 0.4f, 0.4f));
        Set(spiel, "questionGoldenColor", new Color(1f, 0.8f, 0.2f));
        Set(spiel, "buzzerActive", new Color(0.2f, 0.8f, 0.2f));
        Set(spiel, "buzzerDeactive", new Color(0.3f, 0.3f, 0.3f));
        Set(spiel, "buzzerPressed", new Color(0.9f, 0.2f, 0.2f));
    }

    static void Editor()
    {
        GameObject manager = new GameObject("Manager") { tag = "Manager" };
        manager.AddComponent<AudioSource>();
        CreateScript create = manager.AddComponent<CreateScript>();
        // This is wired as the inspector would wire it: setting the dropdown to a new index calls
        // ChangeQuestionType.
        Get<TMP_Dropdown>(create, "typeDropdown").onValueChanged.AddListener(create.ChangeQuestionType);
        Get<GameObject>(create, "startPanel").SetActive(true);
    }

    //Liest und setzt serialisierte Felder, wie der Inspector
    public static T Get<T>(object _o, string _name) => (T)Field(_o, _name).GetValue(_o);
    public static void Set(object _o, string _name, object _value) => Field(_o, _name).SetValue(_o, _value);

    public static FieldInfo Field(object _o, string _name)
    {
        // Base types are searched because GetField does not return private fields declared in a
        // base class. An unknown name gives null, and Get then throws.
        for (System.Type t = _o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        return null;
    }
}
