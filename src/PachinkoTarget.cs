/*
 * Forwards each trigger entry to OnHit subscribers, passing the entering collider's GameObject.
 */
using UnityEngine;

public class PachinkoTarget : MonoBehaviour
{
    public delegate void HitHandler(GameObject go);
    public event HitHandler OnHit;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (OnHit is not null) OnHit.Invoke(collision.gameObject);
    }
}
