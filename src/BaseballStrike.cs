/*
 * Raises a static strike event for any body entering its trigger; Baseball counts it and Audio
 * plays a sound.
 */
using UnityEngine;

public class BaseballStrike : MonoBehaviour
{
    public delegate void HitHandler();
    public static event HitHandler onHit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(onHit != null)
            onHit();
    }
}
