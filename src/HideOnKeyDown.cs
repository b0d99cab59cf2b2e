/*
 * Hides a set of GameObjects while a chosen key is held and shows them again on release. If either
 * shift key is held at release, they stay hidden until a later release without shift.
 */
using UnityEngine;
public class HideOnKeyDown : MonoBehaviour
{
    [SerializeField]
    private KeyCode key;
    [SerializeField]
    private GameObject[] objects;

    void Update ()
    {
        if (Input.GetKeyDown (key))
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive (false);
            }
        }
        // If not pressing a shift key, show all at key up
        if (Input.GetKeyUp (key) && !Input.GetKey (KeyCode.RightShift) && !Input.GetKey (KeyCode.LeftShift))
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive (true);
            }
        }
    }
}
