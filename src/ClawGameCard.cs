/*
 * Turns a numeric id into a rank and suit shown on two text fields: Id is id modulo 53, Value is
 * id modulo 13, and SuitId is id divided by 13.
 */
using UnityEngine;
using TMPro;

public class ClawGameCard : MonoBehaviour
{
    [SerializeField] TMP_Text Number;
    [SerializeField] TMP_Text Suit;

    public int Id = -1;
    public int Value = -1;
    public int SuitId = -1;
    public void Initialze(int id)
    {
        Id = id % 53;

        // Example: id 27 gives Value 1, shown as "2", and SuitId 2, a blue club; Value 0 shows as
        // A, and 10 to 12 show as J, Q and K.
        Value = id % 13;
        SuitId = id / 13;

        if (Value == 0)
        {
            Number.text = "A";
        }
        else if (Value == 10)
        {
            Number.text = "J";
        }
        else if (Value == 11)
        {
            Number.text = "Q";
        }
        else if (Value == 12)
        {
            Number.text = "K";
        }
        else
        {
            Number.text = (Value + 1).ToString();
        }

        // SuitId 3 and any value outside 0 to 3 share the yellow diamond style with black numbers.
        switch (SuitId)
        {
            case 0:
                Suit.text = "♠";
                Suit.color = Color.black;
                Number.color = Color.white;
                break;
            case 1:
                Suit.text = "♥";
                Suit.color = Color.red;
                Number.color = Color.white;
                break;
            case 2:
                Suit.text = "♣";
                Suit.color = Color.blue;
                Number.color = Color.white;
                break;
            case 3:
            default:
                Suit.text = "♦";
                Suit.color = Color.yellow;
                Number.color = Color.black;
                break;
        }
    } // Initialze
} // ClawGameCard
