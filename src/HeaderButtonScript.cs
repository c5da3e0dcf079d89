/*
 * Category header button that, on each click, sends its column index, set from code, to the object
 * tagged Manager through IManager.CategorieClick.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HeaderButtonScript : MonoBehaviour
{
    [SerializeField] public TMP_Text nameText;
    [SerializeField] public Image background;
    [HideInInspector] public int collum;

    //Funktion wird bei Klick ausgefuehrt -> Kategorie soll aktiviert/deaktiviert werden
    public void OnClick()
    {
        GameObject.FindWithTag("Manager").GetComponent<IManager>().CategorieClick(collum);
    }
}
