/*
 * Types text onto a TMP_Text one piece at a time and collects typed commands from the keyboard.
 * Output and keyCaught queue pieces in inputBuffer, and the read coroutine, started in Start,
 * moves them onto the display. RequestInput starts catchKeys, which waits for queued output to
 * finish and then shows a prompt. It raises OnInputReady and then polls key releases every frame.
 * On Enter, exec hands the typed command back through OnInputReceived with the code given to
 * RequestInput, then resets for the next request.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class ConsoleEmu : MonoBehaviour
{
    public delegate void InputReceivedHandler (string code, string v);

    public delegate void InputReadyHandler (string code);

    private TMP_Text display;

    private Coroutine cr_keys;

    private Coroutine cr_read;

    /// <summary>
    /// Pieces still waiting to be typed onto the display; read drains it from the front, and
    /// catchKeys waits for it to empty before it shows the prompt and before exec.
    /// </summary>
    private List<string> inputBuffer;

    /// <summary>
    /// Text typed since the prompt; it is what OnInputReceived receives, and it is cleared after
    /// each exec.
    /// </summary>
    private string commandBuffer;

    /// <summary>
    /// Tag from the latest RequestInput, passed back unchanged in both events.
    /// </summary>
    private string inputCode;

    public event InputReceivedHandler OnInputReceived;

    public event InputReadyHandler OnInputReady;

    public void Output (string v)
    {
        // Add a few lines, then the message
        inputBuffer.Add ("\n\n");
        // Each character becomes its own queue entry so it appears on its own step, while the
        // leading blank lines are a single entry and appear at once.
        var seq = v.ToCharArray ();
        for (int i = 0; i < seq.Length; i++)
        {
            inputBuffer.Add (seq[i].ToString ());
        }
    }

    void Awake ()
    {
        display = GetComponent<TMP_Text> ();
        inputBuffer = new List<string> ();
        commandBuffer = string.Empty;
        display.text = string.Empty;
    }
    void Start ()
    {
        cr_read = StartCoroutine (read ());
    }

    IEnumerator read ()
    {
        while (true)
        {
            // Each entry takes about 0.05 s plus a frame, so a 20-character message types out in
            // roughly one second; an empty queue just waits a frame.
            if (inputBuffer.Count > 0)
            {
                display.text += inputBuffer[0];
                inputBuffer.RemoveAt (0);
                yield return new WaitForSeconds (0.05f);
            }
            yield return null;
        }

    }

    internal void RequestInput (string code)
    {
        this.inputCode = code;
        // A second request while the key loop runs only replaces the code; no second loop starts.
        if (cr_keys == null)
            cr_keys = StartCoroutine (catchKeys ());
    }

    private IEnumerator catchKeys ()
    {
        // The prompt waits until all queued output has been typed, then waits a further 0.25 s.
        while (inputBuffer.Count > 0)
        {
            yield return new WaitForSeconds (0.1f);
        }
        yield return new WaitForSeconds (0.25f);

        // OnInputReady fires as soon as the prompt is queued, so it can run before the prompt is
        // visible.
        inputBuffer.Add ("\n\n> ");

        if (OnInputReady != null)
            OnInputReady (inputCode);

        while (true)
        {
            // num keys
            if (Input.GetKeyUp (KeyCode.Alpha0)) keyCaught ("0");
            if (Input.GetKeyUp (KeyCode.Alpha1)) keyCaught ("1");
            if (Input.GetKeyUp (KeyCode.Alpha2)) keyCaught ("2");
            if (Input.GetKeyUp (KeyCode.Alpha3)) keyCaught ("3");
            if (Input.GetKeyUp (KeyCode.Alpha4)) keyCaught ("4");
            if (Input.GetKeyUp (KeyCode.Alpha5)) keyCaught ("5");
            if (Input.GetKeyUp (KeyCode.Alpha6)) keyCaught ("6");
            if (Input.GetKeyUp (KeyCode.Alpha7)) keyCaught ("7");
            if (Input.GetKeyUp (KeyCode.Alpha8)) keyCaught ("8");
            if (Input.GetKeyUp (KeyCode.Alpha9)) keyCaught ("9");

            // alpha keys
            if (Input.GetKeyUp (KeyCode.A)) keyCaught ("A");
            if (Input.GetKeyUp (KeyCode.B)) keyCaught ("B");
            if (Input.GetKeyUp (KeyCode.C)) keyCaught ("C");
            if (Input.GetKeyUp (KeyCode.D)) keyCaught ("D");
            if (Input.GetKeyUp (KeyCode.E)) keyCaught ("E");
            if (Input.GetKeyUp (KeyCode.F)) keyCaught ("F");
            if (Input.GetKeyUp (KeyCode.G)) keyCaught ("G");
            if (Input.GetKeyUp (KeyCode.H)) keyCaught ("H");
            if (Input.GetKeyUp (KeyCode.I)) keyCaught ("I");
            if (Input.GetKeyUp (KeyCode.J)) keyCaught ("J");
            if (Input.GetKeyUp (KeyCode.K)) keyCaught ("K");
            if (Input.GetKeyUp (KeyCode.L)) keyCaught ("L");
            if (Input.GetKeyUp (KeyCode.M)) keyCaught ("M");
            if (Input.GetKeyUp (KeyCode.N)) keyCaught ("N");
            if (Input.GetKeyUp (KeyCode.O)) keyCaught ("O");
            if (Input.GetKeyUp (KeyCode.P)) keyCaught ("P");
            if (Input.GetKeyUp (KeyCode.Q)) keyCaught ("Q");
            if (Input.GetKeyUp (KeyCode.R)) keyCaught ("R");
            if (Input.GetKeyUp (KeyCode.S)) keyCaught ("S");
            if (Input.GetKeyUp (KeyCode.T)) keyCaught ("T");
            if (Input.GetKeyUp (KeyCode.U)) keyCaught ("U");
            if (Input.GetKeyUp (KeyCode.V)) keyCaught ("V");
            if (Input.GetKeyUp (KeyCode.W)) keyCaught ("W");
            if (Input.GetKeyUp (KeyCode.X)) keyCaught ("X");
            if (Input.GetKeyUp (KeyCode.Y)) keyCaught ("Y");
            if (Input.GetKeyUp (KeyCode.Z)) keyCaught ("Z");

            // space
            if (Input.GetKeyUp (KeyCode.Space)) keyCaught (" ");
            
            // Backspace
            if (Input.GetKeyUp (KeyCode.Backspace) && commandBuffer.Length > 0)
            {
                // Drops the last typed character from the command; on screen it removes the last
                // still-queued piece if there is one, otherwise the last character already shown.
                commandBuffer = commandBuffer.Substring (0, commandBuffer.Length - 1);
                if (inputBuffer.Count > 0)
                {
                    inputBuffer.RemoveAt (inputBuffer.Count - 1);

                }
                else
                {
                    display.text = display.text.Substring (0, display.text.Length - 1);
                }
            }

            // Enter command
            if (Input.GetKeyUp (KeyCode.Return))
            {
                // Enter waits for typed characters to finish appearing before exec, so the screen
                // matches the command that is sent.
                while (inputBuffer.Count > 0)
                {
                    yield return null;
                }
                exec ();
            }
            yield return null;
        }
    }

    private void exec ()
    {
        StopCoroutine (cr_keys);
        // Clearing cr_keys lets the next RequestInput start a fresh key loop.
        cr_keys = null;
        // The command holds only upper-case letters, digits and spaces, and it is empty if Enter
        // was pressed first.
        if (OnInputReceived != null)
            OnInputReceived (inputCode, commandBuffer);

        print ("code= /" + inputCode + "/ cmd= /" + commandBuffer + "/");
        commandBuffer = string.Empty;
    }

    private void keyCaught (string v)
    {
        // Each key goes both to the display queue and to the command text.
        inputBuffer.Add (v);
        commandBuffer += v;
    }
}
