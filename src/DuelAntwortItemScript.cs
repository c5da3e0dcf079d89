using UnityEngine;
using TMPro;

public class DuelAntwortItemScript : MonoBehaviour
{
    public TMP_Text antwortText;
    public int antwortIndex;
    [SerializeField] GameObject button;

    public void Reveal() //Deaktiviert den Button und zeigt die Frage an
    {
        button.SetActive(false);
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().RevealAnswer(antwortIndex);
    }
}
