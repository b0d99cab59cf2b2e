/*
 * Runs the fishing minigame with two coroutines started in Awake. Fish loops forever: a random
 * wait, a few small bobs with splash and sound, then one deep pull during which fishOnLine is true
 * for 0.3 to 0.6 seconds. Control polls Fire1, and a press lifts the bobber and stops Fish. If the
 * press fell inside the pull window, the minigame card lands on the hook and the game ends two
 * seconds later; otherwise the bobber is restored after a second and Fish restarts. Update keeps
 * line point 1 on the bobber.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishingRod : MonoBehaviour
{
    [SerializeField] Transform bobber;
    [SerializeField] ParticleSystem splash;
    
    Minigame mini;
    LineRenderer line;

    Vector3 bobberSpot;
    /// <summary>
    /// Five units above the resting spot; used as the lifted position after a press.
    /// </summary>
    Vector3 bobberSpotHigh;

    Coroutine cr_Fish;
    bool fishOnLine = false;

    [SerializeField] Transform hook;

    public static event Audio.AudioRequestHandler OnBobAudio;
    public static event Audio.AudioRequestHandler OnPullAudio;
    public static event Audio.AudioRequestHandler OnUpAudio;

    // Start is called before the first frame update
    void Awake()
    {
        mini = GetComponent<Minigame>();
        line = GetComponent<LineRenderer>();

        bobberSpot = bobber.localPosition;
        bobberSpotHigh = bobber.localPosition;
        bobberSpotHigh.y += 5;

        cr_Fish = StartCoroutine(Fish());
        StartCoroutine(Control());
    }

    IEnumerator Fish()
    {
        while(true)
        {
            // The int overload of Random.Range excludes its maximum, so the wait is 4 to 9 whole
            // seconds and the bob count is 1 to 6.
            yield return new WaitForSeconds(Random.Range(4, 10));

            //bob
            for (int i = 0, bobs = Random.Range(1, 7); i < bobs; i++)
            {
                yield return new WaitForSeconds(Random.Range(0.3f, 1.4f));
                bobber.Translate(Vector2.down * 0.2f);
                splash.Play();

                if(OnBobAudio != null)
                {
                    OnBobAudio();
                }

                yield return new WaitForSeconds(0.2f);
                bobber.Translate(Vector2.up * 0.2f);
            }

            //pull
            yield return new WaitForSeconds(Random.Range(0.3f, 1.4f));
            bobber.Translate(Vector2.down * 0.8f);
            splash.Play();
            if (OnPullAudio != null)
            {
                OnPullAudio();
            }

            fishOnLine = true;
            yield return new WaitForSeconds(Random.Range(0.3f, 0.6f));
            fishOnLine = false;

            bobber.Translate(Vector2.up * 0.8f);
        }
    } // Fish
    bool play = true;
    IEnumerator Control()
    {
        while (play)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                splash.Play();
                if (OnUpAudio != null)
                {
                    OnUpAudio();
                }
                bobber.localPosition = bobberSpotHigh;

                // Stopping Fish mid-bob or mid-pull leaves the bobber moved, which is why both
                // branches set its position outright instead of relying on Fish to undo it.
                StopCoroutine(cr_Fish);
                if (fishOnLine)
                {
                    mini.Card.transform.parent = hook;
                    mini.Card.transform.localPosition = Vector3.zero;
                    mini.Card.gameObject.SetActive(true);
                    mini.CardSwapNextGood();
                    // Clearing play ends the Control loop after EndGame, so no further presses are
                    // read.
                    play = false;
                    yield return new WaitForSeconds(2);
                    mini.EndGame();
                }
                else
                {
                    yield return new WaitForSeconds(1);
                    bobber.localPosition = bobberSpot;
                    splash.Play();
                    cr_Fish = StartCoroutine(Fish());
                }
            }

            yield return null;
        }
    } // Control

    private void Update()
    {
        line.SetPosition(1, bobber.localPosition);
    } // Update
}
