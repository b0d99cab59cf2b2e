/*
 * Stops any body that enters its trigger and moves it to (0, -20), where Baseball's cleanup
 * removes it.
 */
using UnityEngine;

public class BaseballRun : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        collision.attachedRigidbody.velocity = Vector2.zero;
        collision.transform.position = new Vector2(0f, -20f);
    }
}
