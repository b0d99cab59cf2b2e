/*
 * Turns mouse button releases into click events on whatever the object is aimed at, while it is
 * not Locked. It also adds the time between clicks to the Time stat.
 */
using UnityEngine;

public class TwoButtonMouse : MonoBehaviour
{
    public delegate void ClickHandler(GameObject go);
    public event ClickHandler OnLeftClick, OnRightClick;

    [SerializeField] private Sprite Waiting;
    [SerializeField] private Sprite Pointer;

    private SpriteRenderer spriteRenderer;
    private float clickTime;

    /// <summary>
    /// Setting Locked also swaps the sprite: Waiting while locked, Pointer otherwise.
    /// </summary>
    public bool Locked { get { return locked; } set { locked = value; if (locked) { spriteRenderer.sprite = Waiting; } else { spriteRenderer.sprite = Pointer; } } }
    private bool locked = true;

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        clickTime = Time.timeSinceLevelLoad;
    }

    private void timeUpdate()
    {
        // Seconds since the last click are turned into hours and capped at 400; for example, 90
        // seconds adds 0.025.
        float passed = (Time.timeSinceLevelLoad - clickTime) / 3600f;
        passed = Mathf.Min(passed, 400);
        Settings.IncrementStat(Settings.Setting.Time, passed);
        clickTime = Time.timeSinceLevelLoad;
    }

    private void Update()
    {
        if (!locked)
        {
            if (Input.GetButtonUp("Fire1"))
            {
                timeUpdate();
                RaycastHit hit;
                // A 3D raycast along the object's forward axis that hits any layer, trigger
                // colliders included.
                if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, Physics.AllLayers, QueryTriggerInteraction.Collide))
                {
                    GameObject go = hit.collider.gameObject;
                    if (go && OnLeftClick != null)
                    {
                        OnLeftClick(go);
                    }
                }
            }
            // Fire2 and Fire3 both count as a right click. A left and a right release on the same
            // frame raise both events.
            if (Input.GetButtonUp("Fire2") || Input.GetButtonUp("Fire3"))
            {
                timeUpdate();
                RaycastHit hit;
                if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, Physics.AllLayers, QueryTriggerInteraction.Collide))
                {
                    GameObject go = hit.collider.gameObject;
                    if (go && OnRightClick != null)
                    {
                        OnRightClick(go);
                    }
                }
            }
        }
    }
}
