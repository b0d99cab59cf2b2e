/*
 * Each frame, moves the LineRenderer's first two points to the current world positions of t1 and
 * t2.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    LineRenderer lr;
    [SerializeField] Transform t1;
    [SerializeField] Transform t2;

    private void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        lr.SetPosition(0, t1.position);
        lr.SetPosition(1, t2.position);
    } // Update
} // Connection
