/*
 * Runs the bubble shooter. It builds a pool of card ids from the minigame's card and its available
 * cards, then gives the template bubble a random id from that pool. On Fire1 release it spawns a
 * copy at the aimer if no bubble is in flight. Bubble events clear the in-flight bubble on a stop
 * and swap the minigame card to a popped group's card, and the end trigger ends the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleGame : MonoBehaviour
{
    /// <summary>
    /// Template prefab whose card is re-rolled after each shot, so the next spawn carries a new id.
    /// </summary>
    [SerializeField] private BubbleBubble bb;
    [SerializeField] Transform aimer;
    [SerializeField] Transform top;
    [SerializeField] Card cardHolder;

    BubbleBubble activeBubble;
    Minigame mini;

    List<int> ids;
    // Start is called before the first frame update
    void Awake()
    {
        ids = new List<int>();
        mini = GetComponent<Minigame>();
    }

    void Start()
    {
        cardHolder.Initialze(mini.Card.Id);
        cardHolder.Reveal(true);

        ids.Add(mini.Card.Id);
        for (int i = 0; i < mini.AvalableCards.Count; i++)
        {
            ids.Add(mini.AvalableCards[i].Id);
        }

        bb.Card.Initialze(ids[Random.Range(0, ids.Count)]);
    }

    private void OnEnable()
    {
        BubbleBubble.OnStop += BubbleBubble_OnStop;
        BubbleBubble.OnPop += BubbleBubble_OnPop;
        BubbleGameEndOnCollide.OnEnd += BubbleGameEndOnCollide_OnEnd;
    }
    private void BubbleGameEndOnCollide_OnEnd()
    {
        mini.EndGame();
    }
    private void OnDisable()
    {
        BubbleBubble.OnStop -= BubbleBubble_OnStop;
        BubbleBubble.OnPop -= BubbleBubble_OnPop;
        BubbleGameEndOnCollide.OnEnd -= BubbleGameEndOnCollide_OnEnd;
    }
    private void BubbleBubble_OnPop(BubbleBubble bb)
    {
        mini.CardSwap(bb.Card.Id);

        cardHolder.Initialze(mini.Card.Id);
        cardHolder.Flip(true);
    }
    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        // Any bubble stopping, not only the one that was shot, clears this and allows the next
        // shot.
        activeBubble = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonUp("Fire1"))
        {
            if(activeBubble == null)
            {
                activeBubble = Instantiate(bb, aimer.transform.position, Quaternion.identity, top);
                // The +90 turns the aimer's z rotation into Launch's angle, so an unrotated aimer
                // fires straight up.
                activeBubble.Launch(aimer.rotation.eulerAngles.z + 90);

                bb.Card.Initialze(ids[Random.Range(0, ids.Count)]);
            }
        }
    } // Update
} // BubbleGame
