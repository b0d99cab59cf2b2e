using UnityEngine;

public class FishingTopWater : MonoBehaviour
{
    LineRenderer line;

    // Start is called before the first frame update
    void Awake()
    {
        line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Points 2 and 3 sway in opposite directions with different amplitudes, using real time,
        // so timeScale does not affect them.
        line.SetPosition(2, new Vector2(-2f, 0.13f * Mathf.Sin(Time.realtimeSinceStartup)));
        line.SetPosition(3, new Vector2(2f, -0.17f * Mathf.Sin(Time.realtimeSinceStartup)));
    }
}
