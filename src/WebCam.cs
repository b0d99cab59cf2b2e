/*
 * Shows the shared webcam image on this object's LineRenderer material while the WebCam setting is
 * on, and puts the original texture back when it is off. Start runs again on each change of that
 * setting.
 */
using UnityEngine;

public class WebCam : MonoBehaviour
{
    // Attach this to a LineRenderer to draw the webcam to it.
    private LineRenderer lr;
    [SerializeField] private StaticWebcam webcam;

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;

    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.WebCam)
        {
            Start();
        }
    }

    private Texture mainTexture;
    private void Awake()
    {
        lr = GetComponent<LineRenderer>();
        if (lr)
        {
            lr.startColor = lr.endColor = Color.white;
            // The texture the material had at Awake is kept so Start can restore it.
            mainTexture = lr.material.mainTexture;
        }
    }

    private void Start()
    {
        if (Settings.CheckSettingBool(Settings.Setting.WebCam))
        {
            if (lr)
            {
                lr.material.mainTexture = webcam.WebCamTexture;
            }
        }
        else
        {
            if (lr)
            {
                lr.material.mainTexture = mainTexture;
            }
        }
    }
}
