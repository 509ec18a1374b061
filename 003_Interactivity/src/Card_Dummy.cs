/*
 * Displays a numeric card ID on a UI Text and keeps it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card_Dummy : MonoBehaviour
{

    public Text Text_CardID;
    /// <summary>
    /// Stays 0 until Setup is called.
    /// </summary>
    public int ID { get; private set; }

    public void Setup(int id)
    {
        Text_CardID.text = id.ToString();
        ID = id;
    }
}
