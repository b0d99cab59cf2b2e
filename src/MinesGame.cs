/*
 * Runs a minesweeper round inside a minigame scene. Start builds a Width by Height grid of tile
 * clones and seeds mines with a Score of 10. It keeps the centre four tiles mine-free and already
 * open, then shows the rest one by one in random order before unlocking the mouse. A left click
 * either blows up a mine and runs Lose, or flood-clears from the tile and asks the Minigame to
 * swap the player's card. A right click marks an unrevealed tile. Every handler reads the tiles
 * array that Start fills, and the mouse stays locked until that is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinesGame : MonoBehaviour
{
    [SerializeField]
    private TwoButtonMouse mouse;
    private Minigame minigame;
    /// <summary>
    /// Grid indexed [column, row]; a Score of 10 or more marks a mine, and lower values count the
    /// adjacent mines.
    /// </summary>
    private MineTile[,] tiles;

    [SerializeField]
    private MineTile pf_Tile;

    [SerializeField]
    private int Width;
    [SerializeField]
    private int Height;

    public static event ArenaEffects.ExplosionRequestHandler OnBlowUp;

    private void Awake()
    {
        minigame = GetComponent<Minigame>();
        // Clones made in Start copy this inactive state, so a tile stays hidden until Start
        // activates it, and Clear treats an inactive tile as already cleared.
        pf_Tile.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        mouse.OnLeftClick += Mouse_OnLeftClick;
        mouse.OnRightClick += Mouse_OnRightClick;
    }

    private void Mouse_OnRightClick(GameObject go)
    {
        for(int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                // Compares GameObjects because the mouse reports the clicked object, not the tile;
                // a revealed tile can no longer be marked.
                if (tiles[i, j].gameObject == go && !tiles[i, j].Revealed)
                {
                    tiles[i, j].Mark();
                }
            }
        }
    }

    private void OnDisable()
    {
        mouse.OnLeftClick -= Mouse_OnLeftClick;
        mouse.OnRightClick -= Mouse_OnRightClick;
    }

    private void Mouse_OnLeftClick(GameObject go)
    {
        for (int i = 0; i < tiles.GetLength(0);i++)
        {
            for(int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i, j].gameObject == go && !tiles[i, j].Revealed)
                {
                    if (tiles[i, j].Score == 10)
                    {
                        if(OnBlowUp!=null)
                            OnBlowUp.Invoke(tiles[i, j].transform.position);
                        StartCoroutine(Lose());
                    }
                    else
                    {
                        // Passing click as true forces the clicked numbered tile open too; with
                        // click false, Clear would only reveal its number.
                        Clear(i, j, true);
                        minigame.CardSwapNext();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows every mine and hides all other tiles, then ends the minigame after two seconds of
    /// scaled time.
    /// </summary>
    private IEnumerator Lose()
    {
        mouse.Locked = true;
        yield return null;
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if(tiles[i,j].Score == 10)
                {
                    tiles[i, j].Reveal();
                }
                else
                {
                    tiles[i,j].gameObject.SetActive(false);
                }
            }
        }
        yield return new WaitForSeconds(2f);
        minigame.EndGame();
    }

    /// <summary>
    /// Four-way flood fill. An out-of-range or already inactive tile stops the recursion, and
    /// hiding a tile before recursing keeps it from being visited twice. Zero tiles are hidden and
    /// keep spreading, numbered tiles are only revealed and stop the spread, and mines are left
    /// untouched. Example: clicking a 2 hides it; a neighbouring 0 keeps spreading, while a
    /// neighbouring 1 only shows its number.
    /// </summary>
    private void Clear(int x, int y, bool click = false)
    {
        if(x >= 0 && x < tiles.GetLength(0))
        {
            if(y >= 0 && y < tiles.GetLength(1))
            {
                if(tiles[x,y].gameObject.activeInHierarchy)
                {
                    if(click || tiles[x,y].Score == 0)
                    {
                        tiles[x, y].gameObject.SetActive(false);
                        Clear(x - 1, y);
                        Clear(x, y - 1);
                        Clear(x, y + 1);
                        Clear(x + 1, y);
                    }
                    else
                    {
                        if(tiles[x,y].Score < 10)
                        {
                            tiles[x, y].Reveal();
                        }
                    }
                }
            }
        }
    }

    private IEnumerator Start()
    {
        mouse.Locked = true;
        yield return null;
        // Moves the minigame's card under this object so that it sits at the board's origin.
        minigame.Card.transform.parent = transform;
        minigame.Card.transform.localPosition = Vector3.zero;
        yield return null;


        List<GameObject> tileObjs = new List<GameObject>();

        tiles = new MineTile[Width, Height];
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                // Lays tiles 1.1 units apart horizontally and 1 unit apart vertically; column 0
                // sits at x = -6.1 and row 0 at y = -4.5.
                tiles[i, j] = Instantiate(pf_Tile, new Vector3(i * 1.1f - 6.1f, j - 4.5f, 0),Quaternion.identity,transform);
                // Inserting at a random index builds a shuffled order for the reveal animation
                // below.
                tileObjs.Insert(Random.Range(0, tileObjs.Count), tiles[i, j].gameObject);
            }
        }

        // Picks may repeat a cell, so the board holds at most 12 mines.
        for(int i = 0; i < 12; i++)
        {
            tiles[Random.Range(0, tiles.GetLength(0)), Random.Range(0, tiles.GetLength(1))].Score = 10;
        }

        // Removes any mine from the four centre cells; with Width 10 and Height 8 these are (4,3),
        // (4,4), (5,3) and (5,4). Width and Height must both be at least 2.
        tiles[(Width/2) - 1, (Height/2) - 1].Score = 0;
        tiles[(Width / 2) - 1, (Height / 2)].Score = 0;
        tiles[(Width / 2), (Height / 2) - 1].Score = 0;
        tiles[(Width / 2), (Height / 2)].Score = 0;

        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                // The zeros set above are only placeholders: every non-mine, the centre included,
                // gets its real neighbour count here.
                if (tiles[i, j].Score < 10)
                {
                    tiles[i, j].Score = GetTileScore(i, j);
                    if(tiles[i,j].Score > 0)
                    {
                        tiles[i, j].Text = tiles[i,j].Score.ToString();
                    }
                    else
                    {
                        tiles[i, j].Text = string.Empty;
                    }
                }
                else
                {
                    tiles[i, j].Text = "*";
                }
            }
        }

        // The centre four are never activated, so the board starts with that block already open.
        tileObjs.Remove(tiles[(Width / 2) - 1, (Height / 2) - 1].gameObject);
        tileObjs.Remove(tiles[(Width / 2) - 1, (Height / 2)].gameObject);
        tileObjs.Remove(tiles[(Width / 2), (Height / 2) - 1].gameObject);
        tileObjs.Remove(tiles[(Width / 2), (Height / 2)].gameObject);
        for(int i = 0; i < tileObjs.Count; i++)
        {
            tileObjs[i].SetActive(true);
            // Shows one tile every 0.01 seconds of scaled time.
            yield return new WaitForSeconds(0.01f);
        }

        mouse.Locked = false;
    }

    /// <summary>
    /// Counts the mines among the eight neighbours; MineAt treats cells off the board as empty, so
    /// a corner counts at most 3.
    /// </summary>
    private int GetTileScore(int x, int y)
    {
        int score = 0;

        if(MineAt(x-1,y-1)) score++;
        if (MineAt(x - 1, y)) score++;
        if (MineAt(x - 1, y + 1)) score++;
        if (MineAt(x, y - 1)) score++;
        if (MineAt(x, y + 1)) score++;
        if (MineAt(x + 1, y - 1)) score++;
        if (MineAt(x + 1, y)) score++;
        if (MineAt(x + 1, y + 1)) score++;

        return score;
    }

    private bool MineAt(int x, int y)
    {
        if (x >= 0 && x < tiles.GetLength(0) && y >= 0 && y < tiles.GetLength(1) && tiles[x, y].Score >= 10)
            return true;
        else
            return false;
    }
}
