using UnityEngine;

public class MoveOverTime : MonoBehaviour
{
    public Vector2 Translation;
    public float Speed;

    // Update is called once per frame
    void Update()
    {
        // Translate is in local space, so Translation follows the object's rotation.
        transform.Translate(Translation * Speed * Time.deltaTime);
    }
}
