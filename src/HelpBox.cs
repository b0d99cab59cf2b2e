/*
 * Fills a text field with one option per line, replacing earlier text; an empty array leaves the
 * field blank.
 */
using UnityEngine;
using TMPro;

public class HelpBox : MonoBehaviour
{
    [SerializeField]
    private TMP_Text textField;

    private float f (float x)
    {
        return x * 2f + 1f;
    }

    public void SetOptions (string[] options)
    {
        textField.text = "";
        for (int i = 0; i < options.Length; i++)
        {
            textField.text += options[i] + "\n";
        }
    }
}
