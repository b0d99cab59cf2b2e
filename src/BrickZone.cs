/*
 * Builds a 7 by 8 grid of brick instances under this object on each enable and destroys them all
 * on disable. Each enable therefore gives a new random layout, and its top four rows mirror the
 * bottom four.
 */
using UnityEngine;

public class BrickZone : MonoBehaviour
{
    Brick[,] bricks = new Brick[7, 8];
    [SerializeField]
    Brick[] pf_brick;

    private void OnEnable()
    {
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                // The upper bound is exclusive, so n runs from -2 to Length-1, and the two
                // negative results leave the cell empty. For example, with 3 prefabs a cell stays
                // empty two times in five.
                int n = Random.Range(-2, pf_brick.Length);
                if (n >= 0)
                {
                    bricks[x, y] = Instantiate(pf_brick[n], transform);
                    bricks[x, y].transform.localPosition = new Vector2(0.5f * -x, y - 3.5f);
                }
            }
            for (int y = 4; y < 8; y++)
            {
                // Row 4 copies row 3, row 5 copies row 2, and so on down to row 7 copying row 0.
                // Local y spans -3.5 to 3.5, so the layout is symmetric about local y 0.
                int mirror = 3 - (y - 4);
                if (bricks[x, mirror])
                {
                    bricks[x, y] = Instantiate(bricks[x, mirror], transform);
                    bricks[x, y].transform.localPosition = new Vector2(0.5f * -x, y - 3.5f);
                }
            }
        }
    }

    private void OnDisable()
    {
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 8; y++)
            {
                if (bricks[x, y])
                {
                    Destroy(bricks[x, y].gameObject);
                    bricks[x, y] = null;
                }
            }
        }
    }
}
