// Stand-in for the Steamworks SteamManager component. Steam can't be had here: Initialized is true
// while an awoken SteamManager is alive, unless the environment variable NO_STEAM is set (as when the
// Steam client isn't running), and its Update runs the callbacks that SteamHandler queued, as the
// real one runs Steam's.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    public static bool Initialized { get { return instance != null; } }

    private void Awake()
    {
        if (instance == null && Environment.GetEnvironmentVariable("NO_STEAM") == null) instance = this;
    }

    private void Update()
    {
        if (instance == this) SteamHandler.RunCallbacks();
    }
}
