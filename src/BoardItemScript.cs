/*
 * List entry for a saved board. SetUp fills in its name and color, and Edit passes the shown name
 * to the Manager's BoardClick, so the label text also serves as the key for the board to open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BoardItemScript : MonoBehaviour
{
    [SerializeField] private TMP_Text boardNameTxt;
    [SerializeField] private Image background;

    //Initalisiert das Item
    //_boardName IN: Der Name des Brettes, welches von Item repraesentiert wird
    //_color IN: Hintergrundfarbe
    public void SetUp(string _boardName, Color _color)
    {
        boardNameTxt.text = _boardName;
        background.color = _color;
    }

    //Wird bei klick auf Item ausgefuehrt -> Atktiviert Brett mit dem in Item enthaltenen Brett-Name
    public void Edit()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>().BoardClick(boardNameTxt.text);
    }
}
