/*
 * Board cell button that sends its column and row, both set from code rather than in the
 * Inspector, to the object tagged Manager through IManager.QuestionClick.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class BoardButtonScript : MonoBehaviour
{
    [SerializeField] public TMP_Text wertTxt;
    [SerializeField] public Image background;
    [HideInInspector] public int collum;
    [HideInInspector] public int row;

    //Funktion wird bei button-klick aufgerufen und sendet Koordinaten an Manager
    public void OnClick()
    {
        GameObject.FindWithTag("Manager").GetComponent<IManager>().QuestionClick(collum, row);
    }
}
