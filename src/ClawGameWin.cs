/*
 * When a body carrying a card collides with this object, it swaps the minigame card to that card's
 * id, raises OnWin with the resulting card and ends the minigame.
 */
using UnityEngine;

public class ClawGameWin : MonoBehaviour
{
    [SerializeField] Minigame minig;

    public static event Audio.SpeakCardHandler OnWin;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        ClawGameCard card = collision.gameObject.GetComponent<ClawGameCard>();
        if(card)
        {
            minig.CardSwap(card.Id);

            if (OnWin != null)
            {
                OnWin(minig.Card);
            }
            minig.EndGame();
        }
    }
}
