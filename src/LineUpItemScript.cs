using UnityEngine;
using TMPro;

public class LineUpItemScript : MonoBehaviour
{
    public TMP_InputField lineUpInput;

    public void AddLineUp() //Lineup hinzuf端gen
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<CreateScript>().AddLineUp();
    }
}
