/*
 * Owns the shared WebCamTexture in StaticWebcam: Awake creates it, and Start plays or stops it to
 * match the WebCam setting.
 */
using UnityEngine;

public class WebCamCapture : MonoBehaviour
{
    [SerializeField] private StaticWebcam Webcam;

    private void OnEnable()
    {
        Settings.OnGameSettingChange += Settings_OnGameSettingChange;
        // Restarts the camera that OnDisable stopped, when the setting is on.
        Start();
    }

    private void OnDisable()
    {
        Settings.OnGameSettingChange -= Settings_OnGameSettingChange;
        if (Webcam)
        {
            Webcam.WebCamTexture.Stop();
        }
    }

    private void Settings_OnGameSettingChange(Settings.Setting s)
    {
        if (s == Settings.Setting.WebCam)
        {
            Start();
        }
    }

    private void Awake()
    {
        // Created in Awake so it exists before OnEnable calls Start.
        Webcam.WebCamTexture = new WebCamTexture();
    }

    private void Start()
    {
        // Also called from OnEnable and on each WebCam setting change, so the camera follows the
        // setting while the component is enabled.
        if (Settings.CheckSettingBool(Settings.Setting.WebCam))
        {
            Webcam.WebCamTexture.Play();
        }
        else
        {
            Webcam.WebCamTexture.Stop();
        }
    }
}
