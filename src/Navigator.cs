/*
 * Relays public method calls into static events. Each method fires its event only when it has
 * subscribers, and Navigation subscribes to all of them to run the actual transitions.
 */
using UnityEngine;

public class Navigator : MonoBehaviour
{
    public delegate void NavigateHandler(string scene);
    public static event NavigateHandler OnNavigate;
    public static event NavigateHandler OnMessage;

    public delegate void NotifyHandler();
    public static event NotifyHandler OnGame;
    public static event NotifyHandler OnGameEnd;

    public static event NavigateHandler OnModal;
    public static event NotifyHandler OnModalClose;

    public static event NotifyHandler OnPause;

    public void Navigate(string scene)
    {
        if (OnNavigate != null)
            OnNavigate.Invoke(scene);
    }
    public void Message(string msg)
    {
        if (OnMessage != null)
            OnMessage.Invoke(msg);
    }

    /// <summary>
    /// Listeners receive the scene name; Navigation loads that scene additively as a modal.
    /// </summary>
    public void DisplayModal(string scene)
    {
        if (OnModal != null)
            OnModal.Invoke(scene);
    }

    public void CloseModal()
    {
        if (OnModalClose != null)
            OnModalClose.Invoke();
    }

    public void LoadGame()
    {
        if (OnGame != null)
            OnGame.Invoke();
    }

    /// <summary>
    /// Only raises OnGameEnd; Navigation responds by closing the minigame scene.
    /// </summary>
    public void CloseGame()
    {
        if (OnGameEnd != null)
            OnGameEnd.Invoke();
    }

    public void Pause()
    {
        if (OnPause != null)
            OnPause.Invoke();
    }
}
