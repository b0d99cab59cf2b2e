/*
 * Raises the static, argument-free OnHit event each time any object carrying this component starts
 * a 2D collision.
 */
using UnityEngine;

public class PachinkoBall : MonoBehaviour
{
    public delegate void HitHandler();
    public static event HitHandler OnHit;

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (OnHit is not null) OnHit.Invoke();
    }
}
