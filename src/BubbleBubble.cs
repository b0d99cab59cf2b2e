/*
 * Each bubble flies along a direction set by Launch and reflects off walls. It stops either on an
 * unrecognised collider or when it touches another bubble, which snaps it into the nearest
 * neighbour slot of the bubble it hit. A stop is broadcast through the static OnStop after a 0.1 s
 * delay. The stopped bubble then collects connected same-suit bubbles and, if there are three or
 * more, raises OnPop and pops them all. Popping drops the bubble and, a moment later, drops any
 * neighbouring cluster that no longer reaches an anchor; dropped bubbles fall under physics and
 * are destroyed two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleBubble : MonoBehaviour
{
    public delegate void StopHandler(BubbleBubble bb);
    static public event StopHandler OnStop;

    public delegate void BounceHandler();
    static public event StopHandler OnPop;
    static public event BounceHandler OnBounce;

    /// <summary>
    /// Direction of travel, scaled by Speed and frame time in Update; Launch replaces it with a
    /// unit vector, and wall hits only force the sign of one component.
    /// </summary>
    private Vector2 trajectoryStep = new Vector2(-0.5f, 0.5f);
    /// <summary>
    /// Zero until Launch sets it to 20; zero means the bubble is at rest, which Hit uses to tell
    /// the moving bubble from the settled one.
    /// </summary>
    private float Speed;

    public ClawGameCard Card
    {
        get
        {
            return card;
        }
    }

    /// <summary>
    /// Slot i holds the bubble attached at offset neighborPositions[i]; Awake replaces any
    /// serialized contents with an empty array of the same length, which only Hit fills.
    /// </summary>
    [SerializeField] private BubbleBubble[] neighbors;
    [SerializeField] private Vector3[] neighborPositions;

    [SerializeField] public ParticleSystem Boom;

    ClawGameCard card;
    /// <summary>
    /// Anchor bubbles are never collected as matches, and a cluster that reaches one is not
    /// dropped.
    /// </summary>
    [SerializeField] bool anchor;
    /// <summary>
    /// Set by Drop so the orphan and anchor searches skip bubbles that are already falling.
    /// </summary>
    bool dropped = false;
    // Start is called before the first frame update
    void Awake()
    {
        card = GetComponent<ClawGameCard>();

        neighbors = new BubbleBubble[neighborPositions.Length];

    } // Awake

    // Update is called once per frame
    void Update()
    {
        transform.Translate(trajectoryStep * Speed * Time.deltaTime);
    } // Update

    private void OnTriggerEnter2D(Collider2D c)
    {
        BubbleBubble otherBub = c.GetComponent<BubbleBubble>(); 
        if(otherBub)
        {
            Hit(otherBub);
        }
        else
        {
            // Non-bubble colliders are classified by offset: an offset on exactly one axis is a
            // wall, and the matching step component is forced to point away from it, so repeated
            // triggers cannot flip it back; any other offset stops the bubble.
            if (c.offset.x < 0 && c.offset.y == 0)
            {
                trajectoryStep.x = Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x > 0 && c.offset.y == 0)
            {
                trajectoryStep.x = -Mathf.Abs(trajectoryStep.x);
            }
            else if (c.offset.x == 0 && c.offset.y < 0)
            {
                trajectoryStep.y = Mathf.Abs(trajectoryStep.y);
            }
            else if (c.offset.x == 0 && c.offset.y > 0)
            {
                trajectoryStep.y = -Mathf.Abs(trajectoryStep.y);
            }
            else
            {
                Speed = 0;
                StartCoroutine(lateDispatchStop(this));
            }

            if (OnBounce != null)
            {
                OnBounce();
            }
        }
    }
    private IEnumerator lateDispatchStop(BubbleBubble bb)
    {
        yield return new WaitForSeconds(0.1f);
        if (OnStop != null)
        {
            OnStop(bb);
        }
    }
    /// <summary>
    /// The angle is in degrees counterclockwise from +x; for example, 90 gives step (0, 1),
    /// straight up. A bubble only moves after Launch, because Speed starts at zero.
    /// </summary>
    public void Launch(float rotation)
    {
        trajectoryStep.x = Mathf.Cos(rotation * Mathf.Deg2Rad);
        trajectoryStep.y = Mathf.Sin(rotation * Mathf.Deg2Rad);

        Speed = 20;
    }
    /// <summary>
    /// Picks the slot whose world point (this position plus offset) is nearest the other bubble and
    /// records the other bubble there. The other bubble is snapped, stopped, moved to the Bat layer
    /// and reported only if it is still moving, so when both bubbles' triggers fire, only the
    /// settled one's call repositions the mover.
    /// </summary>
    public void Hit(BubbleBubble other)
    {
        int closest = 0;
        float distance = float.MaxValue;
        for(int i = 0; i < neighborPositions.Length; i++)
        {
            float d = Vector3.Distance(transform.position + neighborPositions[i], other.transform.position);
            if(d < distance)
            {
                distance = d;
                closest = i;
            }
        }

        neighbors[closest] = other;
        if(other.Speed > 0)
        {
            other.transform.position = transform.position + neighborPositions[closest];
            other.Speed = 0;

            other.gameObject.layer = LayerMask.NameToLayer("Bat");
            StartCoroutine(lateDispatchStop(other));
        }
    }

    private void OnEnable()
    {
        OnStop += BubbleBubble_OnStop;
    }
    private void OnDisable()
    {
        OnStop -= BubbleBubble_OnStop;
    }
    /// <summary>
    /// Every enabled bubble subscribes, so each stop reaches all of them; only the bubble that
    /// stopped acts on it.
    /// </summary>
    private void BubbleBubble_OnStop(BubbleBubble bb)
    {
        if(bb == this)
        {
            List<BubbleBubble> matches = new List<BubbleBubble>();
            matches.Add(this);
            GetMatches(ref matches);

            // Three or more connected same-suit bubbles, counting this one, pop; otherwise only
            // the Boom particle effect plays.
            if (matches.Count > 2)
            {
                // OnPop fires once per group, carrying the bubble that landed, before any member
                // pops.
                if (OnPop != null)
                {
                    OnPop(bb);
                }

                for(int i = 0; i < matches.Count;i++)
                {
                    matches[i].Pop();
                }
            }
            else
            {
                Boom.Play();
            }
        }
    }
    private void Pop()
    {

        Drop();
        StartCoroutine(DropOrphans());
    } // Pop
    /// <summary>
    /// For each neighbour that is still up and is not an anchor, a fresh search collects the
    /// bubbles reachable through non-dropped links; if none is an anchor, every collected bubble
    /// except this one is dropped.
    /// </summary>
    private IEnumerator DropOrphans()
    {
        yield return new WaitForSeconds(0.1f); //let popped bubbles finish dropping;

        List<BubbleBubble> traversed = new List<BubbleBubble>();
        for (int i = 0; i < neighbors.Length; i++)
        {
            // This bubble goes first in traversed so the search never walks back through it, and
            // so the drop loop can skip it by starting at index 1.
            traversed.Add(this);
            if (neighbors[i] != null && !neighbors[i].dropped && !neighbors[i].anchor && !neighbors[i].IsAnchored(ref traversed))
            {
                for(int x = 1; x < traversed.Count; x++)
                {
                    traversed[x].Drop();
                }
            }
            traversed.Clear();
        }
    } // DropOrphans
    /// <summary>
    /// Depth-first search that adds each visited bubble to traversed and reports whether any
    /// unvisited, non-dropped neighbour is an anchor or leads to one. Once an anchor is found, the
    /// || skips further recursion, so traversed holds the whole cluster only when the result is
    /// false, which is the case DropOrphans drops.
    /// </summary>
    private bool IsAnchored(ref List<BubbleBubble> traversed)
    {
        bool anchored = false;

        traversed.Add(this);

        for (int i = 0; i < neighbors.Length; i++)
        {
            if (neighbors[i] != null && !neighbors[i].dropped && !traversed.Contains(neighbors[i]))
            {
                anchored = anchored || neighbors[i].anchor || neighbors[i].IsAnchored(ref traversed);
            }
        }

        return anchored;
    }// IsAnchored
    /// <summary>
    /// Flood fill over neighbour links that adds each non-anchor bubble of the same SuitId; the
    /// Contains check stops cycles, and since every added bubble shares the suit, recursing from it
    /// keeps the same test.
    /// </summary>
    private void GetMatches(ref List<BubbleBubble> matches)
    {
        for (int i = 0; i < neighbors.Length; i++)
        {
            if(neighbors[i] != null && !matches.Contains(neighbors[i]) && card.SuitId == neighbors[i].Card.SuitId && neighbors[i].anchor == false)
            {
                matches.Add(neighbors[i]);
                neighbors[i].GetMatches(ref matches);
            }
        }
    } // GetMatches

    /// <summary>
    /// Marks the bubble dropped and moves it to the UI layer before handing it to physics.
    /// </summary>
    public void Drop()
    {
        dropped = true;
        gameObject.layer = LayerMask.NameToLayer("UI");
        StartCoroutine(DoDrop());
    } // Drop
    private IEnumerator DoDrop()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        // Turning off kinematic lets gravity and a random push of up to 25 units move the body
        // until it is destroyed two seconds later.
        rb.isKinematic = false;

        rb.AddForce(Random.insideUnitCircle * 25f);

        yield return new WaitForSeconds(2f);

        Destroy(gameObject);
    } // DoDrop
} // BubbleBubble
