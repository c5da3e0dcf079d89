/*
 * A lineup field's button asks the Manager's CreateScript to append one more field.
 */
using UnityEngine;
using TMPro;

public class LineUpItemScript : MonoBehaviour
{
    public TMP_InputField lineUpInput;

    public void AddLineUp() //Lineup hinzufügen
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<CreateScript>().AddLineUp();
    }
}
