// Der Host: startet Szene 0 und liest die Klicks des Spielers, eine Eingabe pro Zeile
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AnotherFileBrowser.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Index of the peer whose manager is shown and receives input; the command "peer N" sets it,
    /// and nothing checks it against the number of managers.
    /// </summary>
    static int peer;

    public static void Main()
    {
        //Die Spieler spielen auf deutschen Rechnern
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Scenes.Launch(Application.persistentDataPath);
        object manager = null;
        Dictionary<string, string> before = new Dictionary<string, string>();
        // Starting with an empty line makes the first pass print the screen of scene 0 before any
        // input is read. The loop ends when standard input runs out and ReadLine gives null.
        for (string line = ""; line != null; line = Console.ReadLine())
        {
            // A failing command prints its message after "! " and the loop goes on. Calls made
            // through reflection wrap the real exception, so its InnerException is shown instead.
            try { if (line.Trim() != "") Input(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            // Destroy only takes effect here, so the screen read below no longer holds objects the
            // command destroyed.
            World.EndFrame();

            //Was sich am Bildschirm geaendert hat
            object now = Manager().GetComponent<IManager>();
            // A peer switch or a scene load gives another manager. A header line is printed and
            // the old values are forgotten, so every field not at its default appears.
            if (now != manager)
            {
                Console.WriteLine("-- " + now.GetType().Name + " (scene " + SceneManager.requests.LastOrDefault() + ", peer " + peer + ")");
                before.Clear();
            }
            Dictionary<string, string> after = Shown(now);
            foreach (KeyValuePair<string, string> e in after)
                if (before.TryGetValue(e.Key, out string old) ? old != e.Value : !new[] { "hidden", "\"\"", "#FFFFFF", "silent", "[]" }.Contains(e.Value))
                    Console.WriteLine("   " + e.Key + ": " + e.Value);
            manager = now;
            before = after;
        }
    }

    //Der Manager des gewaehlten Peers: 0 der Host, dann die Spieler in der Reihenfolge ihres Beitritts
    static GameObject Manager()
    {
        GameObject[] managers = GameObject.FindGameObjectsWithTag("Manager");
        // With peer 3 and two managers, the host's manager is used; with no manager at all, the
        // indexing throws.
        return managers.ElementAtOrDefault(peer) ?? managers[0];
    }

    static Dictionary<string, string> Shown(object _manager)
    {
        Dictionary<string, string> shown = new Dictionary<string, string>();
        // Built once per pass so that list entries can find the scripts on their objects.
        ILookup<GameObject, Behaviour> byObject = UnityEngine.Object.FindObjectsOfType<Behaviour>().ToLookup(s => s.gameObject);
        // Each field is shown under its own name; fields of other types are left out.
        foreach (FieldInfo f in _manager.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            object v = f.GetValue(_manager);
            if (v is GameObject go) shown[f.Name] = go.activeSelf ? "shown" : "hidden";
            // Text that isn't white gets its colour, for example "Ja" in quotes followed by
            // #FF0000 for red.
            if (v is TMP_Text t) shown[f.Name] = "\"" + t.text + "\"" + (t.color.Equals(Color.white) ? "" : " " + Hex(t.color));
            if (v is TMP_InputField i) shown[f.Name] = "\"" + i.text + "\"";
            if (v is Image b) shown[f.Name] = Hex(b.color);
            if (v is RawImage r) shown[f.Name] = r.gameObject.activeSelf && r.texture != null ? r.texture.width + "x" + r.texture.height : "hidden";
            // The German culture gives a decimal comma, for example "plays 1,50 s".
            if (v is AudioSource a) shown[f.Name] = a.playing == null ? "silent" : "plays " + a.playing.length.ToString("0.00") + " s";
            //Liste aus Prefabs: die Eintraege in ihrer Reihenfolge
            if (v is Transform h) shown[f.Name] = "[" + string.Join(" | ", Enumerable.Range(0, h.childCount).Select(c => Item(byObject[h.GetChild(c).gameObject]))) + "]";
        }
        return shown;
    }

    //Die Texte eines Eintrags: seine Textfelder und die seiner Skripte
    static string Item(IEnumerable<Behaviour> _scripts) => string.Join(" ", _scripts.SelectMany(s => s is MonoBehaviour
        ? s.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SelectMany(f => Texts(f.GetValue(s)))
        : Texts(s)).Where(x => x != ""));

    /// <summary>
    /// Arrays are flattened recursively; anything that isn't a text widget gives nothing.
    /// </summary>
    static IEnumerable<string> Texts(object _o) => _o is Array a ? a.Cast<object>().SelectMany(Texts)
        : _o is TMP_Text t ? new[] { t.text } : _o is TMP_InputField i ? new[] { i.text } : new string[0];

    /// <summary>
    /// Alpha is dropped, and each channel is scaled to 0 to 255 and rounded, so Color(1, 0.8, 0.2)
    /// gives #FFCC33.
    /// </summary>
    static string Hex(Color _c) => "#" + string.Concat(new[] { _c.r, _c.g, _c.b }.Select(x => ((int)Math.Round(x * 255)).ToString("X2")));

    static void Input(string _line)
    {
        // Only the first space splits, so the rest of the line stays one argument.
        string[] words = _line.Split(' ', 2);
        if (words[0] == "pick") FileBrowser.choices.Enqueue(words[1]);
        else if (words[0] == "press") Keyboard.Press(words[1]);
        else if (words[0] == "peer") peer = int.Parse(words[1]);
        else if (words.Length > 1 && (words[1] == "=" || words[1].StartsWith("= ")))
        {
            object target = Scenes.Get<object>(Manager().GetComponent<IManager>(), words[0]);
            // For "frage = Hallo Welt" the text is "Hallo Welt", and a bare "=" gives an empty
            // text. An array of input fields takes one space-separated word per field; fewer words
            // than fields throws.
            string text = words[1].Substring(Math.Min(2, words[1].Length));
            if (target is TMP_Dropdown d) d.value = int.Parse(text);
            else if (target is TMP_InputField[] felder) for (int i = 0; i < felder.Length; i++) felder[i].text = text.Split(' ')[i];
            else ((TMP_InputField)target).text = text;
        }
        else
        {
            //Klick: die oeffentliche Methode dieses Namens, die des Managers zuerst
            GameObject manager = Manager();
            // OrderBy is stable and sorts false first, so scripts on the selected manager's object
            // win. If no script has the method, First throws and the loop reports it.
            MonoBehaviour script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OrderBy(s => s.gameObject != manager)
                .First(s => s.GetType().GetMethod(words[0]) != null);
            MethodInfo m = script.GetType().GetMethod(words[0]);
            ParameterInfo[] ps = m.GetParameters();
            // Splitting into exactly as many parts as there are parameters leaves the rest of the
            // line, spaces included, in the last parameter.
            string[] args = ps.Length == 0 ? new string[0] : words[1].Split(' ', ps.Length);
            // The invariant culture makes "1.5" parse with a point despite the German culture;
            // "QuestionClick 2 3" passes collum 2 and row 3.
            m.Invoke(script, ps.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
    }
}
