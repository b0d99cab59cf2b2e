/*
 * Moves its object with the mouse: vertical movement along local Y and horizontal movement along
 * X, each only when its flag is set, scaled by the MouseSense setting. After the moves, the local
 * position is clamped to ±bounds on both axes. With trackZ set, horizontal movement also turns the
 * object about Z within zBounds. Static OnEnabled and OnDisabled events report each paddle as it
 * is enabled or disabled.
 */
using UnityEngine;

public class PaddleControl : MonoBehaviour
{
    public delegate void EnabledHandler(PaddleControl pc);
    public static event EnabledHandler OnEnabled;
    public static event EnabledHandler OnDisabled;

    [SerializeField]
    private bool trackY = true;

    private void OnEnable()
    {
        // The events are static, so listeners receive every paddle without needing a reference to
        // one.
        if (OnEnabled is not null) OnEnabled(this);
    }

    private void OnDisable()
    {
        if (OnDisabled is not null) OnDisabled(this);
    }

    [SerializeField]
    private bool trackX;

    public bool TrackX
    {
        get {
            return trackX;
        }
        set { 
            trackX = value;
        }
    }

    public bool TrackY
    {
        get
        {
            return trackY;
        }
        set
        {
            trackY = value;
        }
    }

    [SerializeField]
    private bool trackZ;

    /// <summary>
    /// Half-extents of the allowed local position; for example, (3, 2) keeps x in [-3, 3] and y in
    /// [-2, 2].
    /// </summary>
    [SerializeField]
    private Vector2 bounds;

    [SerializeField]
    private Vector2 zBounds;

    /// <summary>
    /// Accumulated Z angle in degrees, kept within zBounds.
    /// </summary>
    private float z;

    /// <summary>
    /// Shows and frees the cursor while paused, and hides and locks it otherwise.
    /// </summary>
    private void GameState_OnPause(bool isPaused)
    {
        Cursor.visible = isPaused;
        Cursor.lockState = isPaused ? CursorLockMode.None : CursorLockMode.Locked;
    }

    // Update is called once per frame
    private void Update()
    {
        if (trackY)
        {
            transform.Translate(Vector2.up * Input.GetAxis("Mouse Y") * Time.deltaTime * Settings.CheckSetting(Settings.Setting.MouseSense));
        }

        if (trackX)
        {
            // Vector2.left times negative Mouse X equals right times Mouse X, so moving the mouse
            // right moves the paddle right.
            transform.Translate(Vector2.left * -Input.GetAxis("Mouse X") * Time.deltaTime * Settings.CheckSetting(Settings.Setting.MouseSense));
        }
        Vector3 pos = transform.localPosition;

        // Clamping runs every frame, even with both tracking flags off, so the paddle is pulled
        // back inside bounds.
        if (pos.x > bounds.x)
        {
            pos.x = bounds.x;
        }
        if (pos.x < -bounds.x)
        {
            pos.x = -bounds.x;
        }
        if (pos.y > bounds.y)
        {
            pos.y = bounds.y;
        }
        if (pos.y < -bounds.y)
        {
            pos.y = -bounds.y;
        }

        transform.localPosition = pos;

        if (trackZ)
        {
            // Rotation is 20 times more sensitive than translation. Moving the mouse right lowers
            // the angle, then the angle is clamped; for example, zBounds (-30, 30).
            z -= Input.GetAxis("Mouse X") * Time.deltaTime * Settings.CheckSetting(Settings.Setting.MouseSense) * 20f;
            z = Mathf.Clamp(z, zBounds.x, zBounds.y);
            transform.localRotation = Quaternion.Euler(0, 0, z);
        }
    }
}
