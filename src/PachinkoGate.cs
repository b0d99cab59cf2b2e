/*
 * Opens a pair of doors once every listed spinner is off. After a random cooldown of 6 to 8
 * seconds it closes them again and calls Restart on each spinner so they can start turning. In the
 * closed position door 0 is at 45° and door 1 at 135°; opening swaps these angles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PachinkoGate : MonoBehaviour
{
    [SerializeField]
    private Spin[] spinners;

    [SerializeField]
    private Transform[] doors;

    private Coroutine cr_cooldown;

    void OnEnable()
    {
        for (int i = 0; i < spinners.Length; ++i)
        {
            spinners[i].OnChange += Spin_OnChange;
        }
    }

    private void Spin_OnChange(bool on)
    {
        // The gate opens only when no spinner is on; a change while any spinner still turns does
        // nothing.
        bool anyOn = false;
        for (int i = 0; i < spinners.Length; ++i)
        {
            anyOn = anyOn || spinners[i].On;
        }
        if (!anyOn)
        {
            ToggleGate(false);
        }
    }

    void ToggleGate(bool closed)
    {
        if (closed)
        {
            doors[0].rotation = Quaternion.Euler(0, 0, 45);
            doors[1].rotation = Quaternion.Euler(0, 0, 135);
        }
        else
        {
            doors[0].rotation = Quaternion.Euler(0, 0, 135);
            doors[1].rotation = Quaternion.Euler(0, 0, 45);
            // Only one cooldown runs at a time, so repeated openings during it neither stack nor
            // extend the wait.
            if (cr_cooldown is null)
                cr_cooldown = StartCoroutine(Cooldown());
        }
    }

    IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(Random.Range(6f, 8f));
        ToggleGate(true);
        for (int i = 0; i < spinners.Length; ++i)
        {
            spinners[i].Restart();
        }
        // Clearing the handle lets the next opening start a fresh cooldown.
        cr_cooldown = null;
    }



    void OnDisable()
    {
        for (int i = 0; i < spinners.Length; ++i)
        {
            spinners[i].OnChange -= Spin_OnChange;
        }
    }
}
