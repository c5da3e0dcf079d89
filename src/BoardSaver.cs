/*
 * Stores each board as a folder under the persistent data path, named after the board, that holds
 * one binary-serialized BoardInfo file and a Questions subfolder for question and duel files, and
 * reads these files back. The static path is shared state. SaveBoard or LoadBoard must run first,
 * because SaveQuestion, SaveDuel, LoadQuestion and LoadDuel all build their file names from
 * whichever board folder was set last. Loading goes through SaveDataBinder, so a file holding any
 * other type fails, and every load method turns any failure into a null result.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[Serializable]
public class Board
{
    public string boardName;
    public string[] categorieNames;
    public int rows;
    public int duels;
    public bool finished;
    public bool[] ready;
    public float strafeMultiplier;
    public int doubleForLast;
}

//Erlaubt beim Laden nur die eigenen Speicher-Typen und einfache Werte
public sealed class SaveDataBinder : SerializationBinder
{
    /// <summary>
    /// These types are matched by full name before the other rules. SettingsData is listed because
    /// SettingsScript loads its settings file through this binder as well.
    /// </summary>
    private static readonly Type[] allowedTypes = { typeof(Board), typeof(Question), typeof(Duel), typeof(SettingsData) };

    /// <summary>
    /// Returns the Type to create for each type name found in the stream. Example: "System.Int32[]"
    /// resolves to an array whose element type Int32 is primitive, so the array type is returned. A
    /// name that matches none of these rules throws, and the load methods catch that and return
    /// null.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        foreach (Type type in allowedTypes)
            if (type.FullName == typeName) return type;

        Type systemType = Type.GetType(typeName);
        Type elementType = systemType != null && systemType.IsArray ? systemType.GetElementType() : systemType;
        if (elementType != null && (elementType.IsPrimitive || elementType == typeof(string)))
            return systemType;

        throw new SerializationException("Unerwarteter Typ: " + typeName);
    }
}

public class BoardSaver : MonoBehaviour
{
    //Statics
    private static string path;


    //Schreibt das Brett in einen Save-Slot
    public static void SaveBoard(Board board)
    {
        // The board name becomes the folder name, so two boards with the same name share one
        // folder, and the newer save overwrites the older BoardInfo file.
        path = Application.persistentDataPath + "/Boards/" + board.boardName;

        //Falls der Ordner nicht existiert -> Den Speicher-Ordner und die Unterordner Questions und Duels erstellen
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
            Directory.CreateDirectory(path + "/Questions");
            Directory.CreateDirectory(path + "/Duels");
        }

        //Das Brett serializen
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream stream = new FileStream(path + "/BoardInfo.BrainLag", FileMode.Create);

        formatter.Serialize(stream, board);
        stream.Close();
    }

    //Schreibt die Frage in einen Save-Slot
    public static void SaveQuestion(Question question)
    {
        //Die Frage serializen
        BinaryFormatter formatter = new BinaryFormatter();
        // The file name is built from category and index: categorie 2 and index 3 give
        // Q-2-3.BrainLag. LoadQuestion expects this name without folder or extension, here
        // "Q-2-3".
        FileStream stream = new FileStream(path + "/Questions/Q-" + question.categorie.ToString() + "-" + question.index.ToString() + ".BrainLag", FileMode.Create);

        formatter.Serialize(stream, question);
        stream.Close();
    }
    public static void SaveDuel(Duel duel)
    {
        //Das Duel serializen
        BinaryFormatter formatter = new BinaryFormatter();
        // Duels are written into the Questions folder with a D- prefix, not into Duels. Index 4
        // gives D-4.BrainLag, the same name LoadDuel rebuilds from the index.
        FileStream stream = new FileStream(path + "/Questions/D-" + duel.index.ToString() + ".BrainLag", FileMode.Create);

        formatter.Serialize(stream, duel);
        stream.Close();
    }

    //Laedt das Brett aus einem Speicher-Slot
    public static Board LoadBoard(string _path)
    {
        // _path is the board folder itself. It is kept even if the read below fails, so later
        // LoadQuestion and LoadDuel calls read from this folder.
        path = _path;

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using FileStream stream = new FileStream(path + "/BoardInfo.BrainLag", FileMode.Open);

            return formatter.Deserialize(stream) as Board;
        }
        catch (Exception){}

        return null;
    }
    //Laedt die Frage aus einem Speicher-Slot
    public static Question LoadQuestion(string _name)
    {
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using FileStream stream = new FileStream(path + "/Questions/" + _name + ".BrainLag", FileMode.Open);

            return formatter.Deserialize(stream) as Question;
        }
        catch (Exception){}

        return null;
    }
    public static Duel LoadDuel(int _index)
    {
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveDataBinder();
            using FileStream stream = new FileStream(path + "/Questions/D-" + _index.ToString() + ".BrainLag", FileMode.Open);

            return formatter.Deserialize(stream) as Duel;
        }
        catch (Exception){}

        return null;
    }
}

[Serializable]
public class Duel
{
    public int index;
    public int collum;
    public int row;
    public bool ready;

    public string question;
    public string[] phrases;
}
[Serializable]
public class Question
{
    public int categorie;
    public int index;
    public bool ready;

    //Allgemeine Fragen-Attribute
    public int wert;
    public int type;       //0:Schaetzfrage, 1: Bildfrage, 2: Audiofrage, 3:Limbofrage
    public bool gold;

    public int[] mediaSize;

    //Frage-Attribute
    public string question;
    public string[] lineup;
    public byte[] image;
    public byte[] audio;

    //Antwort
    public string answer;
    public byte[] answerImage;
    public byte[] answerAudio;

    public float[] coords;
}
