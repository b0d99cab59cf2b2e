/*
 * Turns mouse buttons into card actions for the cursor object it sits on. Every action raycasts
 * forward from the cursor's position, triggers included. A hit on a DealFrom stack deals, and a
 * hit on a revealed card picks it up. While a card is held it follows the cursor each frame, and
 * on release it is handed to Card.Dropped with the stack under the cursor. Standard mode drags
 * between press and release, and sticky mode uses a click to pick up and another click to drop. A
 * lock counter, fed by deal and card-slide events, blocks all input while any motion is running,
 * and OnAutomateCheck fires once everything has settled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardMouse : MonoBehaviour
{
    [SerializeField]
    Sprite Waiting;
    [SerializeField]
    Sprite Pointer;
    public static event DealHandler OnDeal;
    public delegate void DealHandler();
    public static event PickUpHandler OnPickUp;
    public delegate void PickUpHandler(Card c);
    public static event PlaceHandler OnPlace;
    public static event PlaceHandler OnPlaceFail;
    public delegate void PlaceHandler();
    public delegate void PlaceFailHandler();
    public static event PutUpHandler OnPutUp;
    public delegate bool PutUpHandler(Card c);
    public static event AutomateHandler OnAutomate;
    public static event AutomateHandler OnAutomateCheck;
    public delegate void AutomateHandler();

    private Card currentCard;
    private SpriteRenderer spriteRenderer;

    #region Controls

    /// <summary>
    /// Counts the deals and card slides still in progress, and input is accepted only when it is 0.
    /// It is reset on enable and clamped at 0 when it drops.
    /// </summary>
    private int locks;

    private void OnEnable()
    {
        CardStack.OnTravel += Card_OnTravel;
        Table.OnDeal += Table_OnDeal;
        locks = 0;
    }


    private void OnDisable()
    {
        CardStack.OnTravel -= Card_OnTravel;
        Table.OnDeal -= Table_OnDeal;
    }

    float clickTime;
    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        clickTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// The held card still follows the cursor while input is locked, because that step sits outside
    /// this check.
    /// </summary>
    private void Update()
    {
        if (locks == 0)
        {
            // In sticky mode every action happens on button release, so a press and release both
            // pick up and later drop.
            if (Settings.CheckSettingBool(Settings.Setting.StickyMouse)) //sticky
            {
                if (Input.GetButtonUp("Fire1")) //Click up
                {
                    //declicking
                    if (currentCard) //drop card
                    {
                        // A release within 0.25 s of the click that picked the card up counts as a
                        // double click. It asks handlers to put the card away, and then the card
                        // is dropped as usual.
                        if ((Time.timeSinceLevelLoad - clickTime) < 0.25f && currentCard.Revealed)
                        {
                            // Cards stacked on a pile are parented to the card beneath them in
                            // CardStack.AddCard. On a PlayFrom stack, this child-count test
                            // therefore limits which cards may be lifted, while other stacks let
                            // any revealed card go.
                            if (!currentCard.Stack.PlayFrom || (currentCard.transform.childCount < 2))
                            {
                                OnPutUp?.Invoke(currentCard);
                            }
                        }
                        CardStack target = null;
                        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                        {
                            Card hitCard = hit.collider.GetComponent<Card>();
                            if (hitCard)
                            {
                                target = hitCard.Stack;
                            }
                            else
                            {
                                target = hit.collider.GetComponent<CardStack>();
                            }
                            OnPlace?.Invoke();
                        }
                        else
                        {
                            OnPlaceFail?.Invoke();
                        }

                        // A null target makes Dropped return the card to its own stack.
                        currentCard.Dropped(target);
                        currentCard = null;

                    }
                    else //click something or deal
                    {
                        // The click time is reset here, so the sticky double click above is timed
                        // from this pick-up click.
                        timeUpdate();
                        if (currentCard != null)
                        {
                            currentCard.Dropped(currentCard.Stack);
                            currentCard = null;
                        }
                        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                        {
                            CardStack s = hit.collider.GetComponent<CardStack>();
                            if (s && s.DealFrom)
                            {
                                OnDeal?.Invoke();
                            }
                            else
                            {
                                Card hitCard = hit.collider.GetComponent<Card>();
                                if (hitCard && hitCard.Revealed && (!hitCard.Stack.PlayFrom || (hitCard.transform.childCount < 2)))
                                {
                                    currentCard = hitCard;
                                    OnPickUp?.Invoke(hitCard);
                                }
                            }
                        }
                    }
                }
            }
            else //standard
            {
                // In standard mode, a second press within 0.25 s of the last recorded press on an
                // eligible revealed card is a double click. This check runs before timeUpdate
                // resets clickTime.
                if (Input.GetButtonDown("Fire1")) //tap
                {
                    if ((Time.timeSinceLevelLoad - clickTime) < 0.25f && Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                    {
                        Card tap = hit.collider.GetComponent<Card>();
                        if (tap && tap.Revealed)
                        {
                            if (!tap.Stack.PlayFrom || (tap.transform.childCount < 2))
                            {
                                print("dbl clk " + tap);
                                OnPutUp?.Invoke(tap);
                            }
                        }
                    }
                }
                // This check is repeated because an OnPutUp handler that moves a card through
                // CardStack.AddCard starts slideCard. That coroutine raises locks before its first
                // yield, so the same press cannot also pick a card up.
                if (locks == 0 && Input.GetButtonDown("Fire1")) //Click down
                {
                    timeUpdate();
                    // Drops any card still held, for example when the release that would normally
                    // drop it was missed.
                    if (currentCard != null)
                    {
                        currentCard.Dropped(currentCard.Stack);
                        currentCard = null;
                    }
                    if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                    {
                        CardStack s = hit.collider.GetComponent<CardStack>();
                        if (s && s.DealFrom)
                        {
                            OnDeal?.Invoke();
                        }
                        else
                        {
                            Card hitCard = hit.collider.GetComponent<Card>();
                            if (hitCard && hitCard.Revealed)
                            {
                                if (!hitCard.Stack.PlayFrom || (hitCard.transform.childCount < 2))
                                {
                                    currentCard = hitCard;
                                    OnPickUp?.Invoke(hitCard);
                                }
                            }
                        }
                    }
                }

                // On release the held card goes to the stack of a card under the cursor, or to a
                // stack hit directly. OnPlace or OnPlaceFail reports whether anything was hit at
                // all, not whether the move will be accepted.
                if (locks == 0 && Input.GetButtonUp("Fire1")) //Click up
                {
                    if (currentCard)
                    {
                        CardStack target = null;
                        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out RaycastHit hit, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
                        {
                            Card hitCard = hit.collider.GetComponent<Card>();
                            if (hitCard)
                            {
                                target = hitCard.Stack;
                            }
                            else
                            {
                                target = hit.collider.GetComponent<CardStack>();
                            }
                            OnPlace?.Invoke();
                        }
                        else
                        {
                            OnPlaceFail?.Invoke();
                        }

                        currentCard.Dropped(target);
                        currentCard = null;

                    }
                }
            }

            // A release of the second or third button first returns any held card to its stack and
            // then requests automated moves.
            if (Input.GetButtonUp("Fire2") || Input.GetButtonUp("Fire3")) //Smart move
            {
                if (currentCard)
                {
                    //drop card
                    OnPlaceFail?.Invoke();
                    currentCard.Dropped(null);
                    currentCard = null;
                }
                OnAutomate?.Invoke();
            }
        }

        if (currentCard)
        {
            currentCard.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Adds the time since the previous click to the Time stat in hours, capped at 400. For
    /// example, 90 s adds 90 / 3600 = 0.025.
    /// </summary>
    void timeUpdate()
    {
        float passed = (Time.timeSinceLevelLoad - clickTime)/ 3600f;
        Settings.IncrementStat(Settings.Setting.Time, Mathf.Min(passed, 400));
        clickTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Each start of a deal adds one lock and each end removes one. When the count reaches 0 or
    /// below, it is clamped to 0, the pointer sprite returns and automation is checked.
    /// </summary>
    private void Table_OnDeal(bool activeDeal)
    {
        locks += activeDeal ? 1 : -1;
        if (locks > 0)
        {
            spriteRenderer.sprite = Waiting;
        }
        else
        {
            spriteRenderer.sprite = Pointer;
            locks = 0;
            OnAutomateCheck?.Invoke();
        }
    }


    /// <summary>
    /// Works like the deal lock for card slides. A card moving onto a radical stack never sends the
    /// closing false, so on that path the count stays raised.
    /// </summary>
    private void Card_OnTravel(bool active)
    {
        locks += active ? 1 : -1;
        if (locks > 0)
        {
            spriteRenderer.sprite = Waiting;
        }
        else
        {
            spriteRenderer.sprite = Pointer;
            locks = 0;
            OnAutomateCheck?.Invoke();
        }
    }

    #endregion
}
