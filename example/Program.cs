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

public static class Program
{
    public static void Main()
    {
        Scenes.Launch(Application.persistentDataPath);
        object manager = null;
        Dictionary<string, string> before = new Dictionary<string, string>();
        for (string line = ""; line != null; line = Console.ReadLine())
        {
            try { if (line.Trim() != "") Input(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            World.EndFrame();

            //Was sich am Bildschirm geaendert hat
            object now = GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>();
            if (now != manager)
            {
                Console.WriteLine("-- " + now.GetType().Name + " (scene " + SceneManager.requests.LastOrDefault() + ")");
                before.Clear();
            }
            Dictionary<string, string> after = Shown(now);
            foreach (KeyValuePair<string, string> e in after)
                if (before.GetValueOrDefault(e.Key, e.Value.StartsWith('"') ? "\"\"" : "hidden") != e.Value)
                    Console.WriteLine("   " + e.Key + ": " + e.Value);
            manager = now;
            before = after;
        }
    }

    static Dictionary<string, string> Shown(object _manager)
    {
        Dictionary<string, string> shown = new Dictionary<string, string>();
        foreach (FieldInfo f in _manager.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            object v = f.GetValue(_manager);
            if (v is GameObject go) shown[f.Name] = go.activeSelf ? "shown" : "hidden";
            if (v is TMP_Text t) shown[f.Name] = "\"" + t.text + "\"";
            if (v is TMP_InputField i) shown[f.Name] = "\"" + i.text + "\"";
        }
        return shown;
    }

    static void Input(string _line)
    {
        string[] words = _line.Split(' ', 2);
        if (words[0] == "pick") FileBrowser.choices.Enqueue(words[1]);
        else if (words[0] == "press") Keyboard.Press(words[1]);
        else if (words.Length > 1 && words[1].StartsWith("= "))
        {
            object target = Scenes.Get<object>(GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>(), words[0]);
            if (target is TMP_Dropdown d) d.value = int.Parse(words[1].Substring(2));
            else if (target is TMP_InputField[] felder) for (int i = 0; i < felder.Length; i++) felder[i].text = words[1].Substring(2).Split(' ')[i];
            else ((TMP_InputField)target).text = words[1].Substring(2);
        }
        else
        {
            //Klick: die oeffentliche Methode dieses Namens, die des Managers zuerst
            GameObject manager = GameObject.FindGameObjectWithTag("Manager");
            MonoBehaviour script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OrderBy(s => s.gameObject != manager)
                .First(s => s.GetType().GetMethod(words[0]) != null);
            MethodInfo m = script.GetType().GetMethod(words[0]);
            ParameterInfo[] ps = m.GetParameters();
            string[] args = ps.Length == 0 ? new string[0] : words[1].Split(' ', ps.Length);
            m.Invoke(script, ps.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
    }
}
