/*
 * Moves the object back and forth along a straight line through its starting position, following a
 * sine wave whose speed and extent are set in the inspector.
 */
using UnityEngine;

public class AnimateSin : MonoBehaviour
{
    /// <summary>
    /// Amplitude per axis. Both axes use the same sine value, so the object moves along a line.
    /// With play = (2, 1) it swings between base - (2, 1) and base + (2, 1).
    /// </summary>
    [SerializeField]
    private Vector2 play = Vector2.zero;
    [SerializeField]
    private float speed = 1f;

    private float t;
    private Vector3 position;
    private Vector3 basePos;

    void Start()
    {
        // A random starting phase in [0, 3) keeps several copies of this component from moving in
        // step.
        t = Random.value * 3f;
        // z is taken from here and never changed, so only x and y are animated.
        basePos = position = transform.position;
    }

    void Update()
    {
        t += Time.deltaTime * speed;

        position.x = basePos.x + play.x * Mathf.Sin(t);
        position.y = basePos.y + play.y * Mathf.Sin(t);
        transform.position = position;
    }
}
