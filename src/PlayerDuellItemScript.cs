/*
 * Passes this entry's playerIndex to the Manager's SpielManager when a player is picked for a
 * duel.
 */
using UnityEngine;
using TMPro;

public class PlayerDuellItemScript : MonoBehaviour
{
    public TMP_Text playerName;
    public int playerIndex;

    public void ChoosePlayer() //Spieler wird ausgewählt
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().SelectDuelPlayer(playerIndex);
    }
}
