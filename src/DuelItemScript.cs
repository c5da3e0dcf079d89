/*
 * Sends this entry's duellIndex to the SpielManager on the Manager-tagged object when clicked.
 */
using UnityEngine;
using TMPro;

public class DuelItemScript : MonoBehaviour
{
    public TMP_Text duellName;
    public int duellIndex;

    public void ChooseDuel() //Duel wurde ausgewählt
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().SelectDuel(duellIndex);
    }
}
