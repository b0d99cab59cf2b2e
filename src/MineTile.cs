/*
 * A tile with a text label, a score and a top cover object. Reveal hides the cover and records the
 * reveal. Mark toggles a marked state, and while marked, Update shakes the tile around the
 * position stored in Start.
 */
using UnityEngine;
using TMPro;

using Random = UnityEngine.Random;

public class MineTile : MonoBehaviour
{
    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private GameObject top;
    private int score = 0;
    private bool marked = false;
    private Vector2 location;
    private bool revealed = false;
    public string Text
    {
        get { return text.text; }
        set
        { text.text = value; }
    }
    public int Score
    {
        get { return score; }
        set { score = value; }
    }

    public bool Revealed
    {
        get { return revealed; }
    }
    // Start is called before the first frame update
    void Start ()
    {
        location = transform.position;
    }

    // Update is called once per frame
    void Update ()
    {
        if (marked)
            transform.position = location + Random.insideUnitCircle * 0.1f;
    }

    internal void Reveal ()
    {
        top.SetActive (false);
        revealed = true;
    }

    internal void Mark ()
    {
        marked = !marked;
        // Snapping back on both toggles means an unmarked tile rests exactly where Start found it.
        transform.position = location;
    }
}
