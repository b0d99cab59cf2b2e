/*
 * Drives the flappy minigame. It hides the template obstacle child, parents the minigame card to
 * the flapper and waits for the first Fire1 press. It then spawns a copy of the obstacle every
 * five seconds, shifted up or down by as much as 2. Passing a gap advances the minigame card;
 * hitting an obstacle ends the game after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlappyGame : MonoBehaviour
{
    Flapper flapper;
    Minigame mini;

    private void Awake()
    {
        flapper = GetComponentInChildren<Flapper>();
        mini = GetComponent<Minigame>();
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
        if(pass)
        {
            mini.CardSwapNext();
        }
        else
        {
            StartCoroutine(GameOver());
        }
    }

    IEnumerator GameOver()
    {
        yield return new WaitForSeconds(1);
        mini.EndGame();
    }

    IEnumerator Start()
    {
        FlappyObstacle o = GetComponentInChildren<FlappyObstacle>();
        // The child stays inactive as a template, and each spawned copy is activated only after it
        // has been offset.
        o.gameObject.SetActive(false);

        mini.Card.transform.parent = flapper.transform;
        mini.Card.transform.localPosition = Vector3.zero;
       
        while (!Input.GetButtonDown("Fire1"))
        {
            yield return null;
        }
        while (true)
        {
            Component sp = Instantiate(o, transform);
            sp.transform.Translate(Vector2.up * Random.Range(-2f, 2f));
            sp.gameObject.SetActive(true);
            yield return new WaitForSeconds(5);
        }
    } // Start
} // FlappyGame
