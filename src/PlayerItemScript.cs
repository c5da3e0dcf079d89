/*
 * Holds one player's UI row and relays host actions to the SpielManager on the Manager-tagged
 * object, identified by playerIndex. These actions are edited points, buzzer locking, awarding
 * points and joker counts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerItemScript : MonoBehaviour
{
    public int playerIndex;
    public Image background;
    public TMP_Text nameText;
    public TMP_Text punkte;
    public TMP_InputField punkteInput;
    public GameObject givePointsBtn;

    public TMP_Text schaetzAntwort;

    public GameObject[] joker;
    public TMP_Text[] jokerAnz;
    public TMP_InputField[] hostJokerAnz;

    public void InputChanged()
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold a whole number.
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().PunkteChanged(playerIndex, int.Parse(punkteInput.text));
    }
    public void LockBuzzer() //Buzzer sperren
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().LockBuzzer(playerIndex);
    }

    public void GivePoints() //Gibt und Zieht die Punkte von Spieler ab
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().GivePoints(playerIndex);
    }

    public void JokerInputChanged(int _index)
    {
        // _index selects the joker slot, and the same index picks the hostJokerAnz field whose
        // number is sent.
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().ChangeJoker(playerIndex, _index, int.Parse(hostJokerAnz[_index].text));
    }
}
