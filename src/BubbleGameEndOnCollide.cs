/*
 * Raises the static OnEnd whenever anything enters this object's 2D trigger; BubbleGame ends the
 * game on it.
 */
using UnityEngine;

public class BubbleGameEndOnCollide : MonoBehaviour
{
    public delegate void EndHandler();
    static public event EndHandler OnEnd;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}
