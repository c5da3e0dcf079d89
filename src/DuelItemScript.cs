using UnityEngine;
using TMPro;

public class DuelItemScript : MonoBehaviour
{
    public TMP_Text duellName;
    public int duellIndex;

    public void ChooseDuel() //Duel wurde ausgew瓣hlt
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().SelectDuel(duellIndex);
    }
}
