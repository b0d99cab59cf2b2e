/*
 * Moves an obstacle left at one unit per second and destroys it once it passes x = -8. After any
 * failed pass reported by Flapper, every enabled obstacle stops moving and is no longer destroyed.
 */
using UnityEngine;

public class FlappyObstacle : MonoBehaviour
{
    bool gameOver;

    // Update is called once per frame
    void Update()
    {
        if (!gameOver)
        {
            if (transform.position.x > -8f)
            {
                transform.Translate(Vector2.left * Time.deltaTime);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    private void OnEnable()
    {
        Flapper.OnCollide += Flapper_OnCollide;
    }
    private void OnDisable()
    {
        Flapper.OnCollide -= Flapper_OnCollide;
    }

    private void Flapper_OnCollide(bool pass)
    {
        if(!pass)
        {
            gameOver = true;
        }
    }
}
