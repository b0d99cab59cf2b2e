/*
 * Adds an asset menu entry for an asset whose only field refers to a WebCamTexture.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Static WebCam", menuName = "Static WebCam")]
public class StaticWebcam : ScriptableObject
{
    public WebCamTexture WebCamTexture;
}
