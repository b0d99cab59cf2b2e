/*
 * Post-processes this camera's image through a material built from a serialized shader and feeds
 * the shader its parameters. Awake must run first, because it creates the material that every
 * other member writes to. Start then pushes the saved palette, the background, the resolution and
 * the brightness-scaled thresholds. Each frame's OnRenderImage re-sends the resolution and blits
 * the source through the material. The palette, the background and ShiftSpeed can be changed at
 * any later time, because each setter writes straight into the material.
 */
using UnityEngine;

public class CGACamera : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read how many palettes exist, for example to bound a choice. It is
    /// set in Awake from the serialized array.
    /// </summary>
    public static int PalletteCount;
    [SerializeField]
    private Shader EGA;
    [SerializeField]
    private Vector2Int resolution;
    [SerializeField]
    private Vector4 tresholds;
    public float brightnessAdjust = 1f;
    public Vector2 rezAdjust = Vector2.one;
    Material material;
    [SerializeField]
    uint background;
    int pallette;
    [SerializeField]
    Pallette[] pallettes;
    /// <summary>
    /// The rate of speed falling card color shift
    /// </summary>
    float shiftSpeed;
    public Camera UnityCamera { get { return unityCamera; } }
    /// <summary>
    /// The setter forwards the value to the shader immediately, so it relies on Awake having
    /// already created the material.
    /// </summary>
    public float ShiftSpeed
    {
        get { return shiftSpeed; }
        set
        {
            shiftSpeed = value;
            material.SetFloat("_ShiftSpeed", shiftSpeed);
        }
    }
    Camera unityCamera;

    private void Awake()
    {
        PalletteCount = pallettes.Length;
        unityCamera = GetComponent<Camera>();
        material = new Material(EGA);
    }

    private void Start()
    {
        SetPallette((int)Settings.CheckSetting(Settings.Setting.Pallette));
        SetBackground(background);
        material.SetVector("_Resolution", new Vector4(resolution.x * rezAdjust.x, resolution.y * rezAdjust.y));
        // Each of the four threshold components is multiplied by brightnessAdjust, so 1 leaves
        // them unchanged and 0.5 halves every one. This is sent once, so later brightnessAdjust
        // changes have no effect until Start runs again.
        material.SetVector("_Tresholds", new Vector4(tresholds.x * brightnessAdjust, tresholds.y * brightnessAdjust, tresholds.z * brightnessAdjust, tresholds.w * brightnessAdjust));
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Resent every frame so that changes to rezAdjust at runtime take effect. This is the
        // scaled resolution, for example 320 by 200 with rezAdjust (2, 1) becomes 640 by 200.
        material.SetVector("_Resolution", new Vector4(resolution.x * rezAdjust.x, resolution.y * rezAdjust.y));
        Graphics.Blit(source, destination, material);
    }

    /// <summary>
    /// The index comes from Settings in Start and must lie within the serialized array. Only r, g
    /// and b of each of the seven colours are sent, because the three-argument Vector4 constructor
    /// leaves w at 0.
    /// </summary>
    public Pallette SetPallette(int p)
    {
        material.SetVector("_Color0", new Vector4(pallettes[p].Color0.r, pallettes[p].Color0.g, pallettes[p].Color0.b));
        material.SetVector("_Color1", new Vector4(pallettes[p].Color1.r, pallettes[p].Color1.g, pallettes[p].Color1.b));
        material.SetVector("_Color2", new Vector4(pallettes[p].Color2.r, pallettes[p].Color2.g, pallettes[p].Color2.b));
        material.SetVector("_Color3", new Vector4(pallettes[p].Color3.r, pallettes[p].Color3.g, pallettes[p].Color3.b));
        material.SetVector("_Color4", new Vector4(pallettes[p].Color4.r, pallettes[p].Color4.g, pallettes[p].Color4.b));
        material.SetVector("_Color5", new Vector4(pallettes[p].Color5.r, pallettes[p].Color5.g, pallettes[p].Color5.b));
        material.SetVector("_Color6", new Vector4(pallettes[p].Color6.r, pallettes[p].Color6.g, pallettes[p].Color6.b));
        return pallettes[p];
    }

    public void IncrementBackground()
    {
        // Cycles the background through 0 to 15 and wraps, for example 15 becomes 16 % 16 = 0.
        background = ++background % 16;
        SetBackground(background);
    }

    public void SetBackground(uint bg)
    {
        background = bg;
        // Each channel is 0, 1/3, 2/3 or 1. Cases 8 to 15 equal cases 0 to 7 with 1/3 added to
        // every channel, except case 6, whose green is 1/3 rather than the 2/3 of case 14. Any
        // value above 15 falls to the default.
        switch (bg)
        {
            case 1:
                material.SetVector("_BackgroundColor", new Vector4(0, 0, 0.666666f));
                break;
            case 2:
                material.SetVector("_BackgroundColor", new Vector4(0, 0.666666f, 0));
                break;
            case 3:
                material.SetVector("_BackgroundColor", new Vector4(0, 0.666666f, 0.666666f));
                break;
            case 4:
                material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0, 0));
                break;
            case 5:
                material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0, 0.666666f));
                break;
            case 6:
                material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0.333333f, 0));
                break;
            case 7:
                material.SetVector("_BackgroundColor", new Vector4(0.666666f, 0.666666f, 0.666666f));
                break;
            case 8:
                material.SetVector("_BackgroundColor", new Vector4(0.333333f, 0.333333f, 0.333333f));
                break;
            case 9:
                material.SetVector("_BackgroundColor", new Vector4(0.333333f, 0.333333f, 1));
                break;
            case 10:
                material.SetVector("_BackgroundColor", new Vector4(0.333333f, 1, 0.333333f));
                break;
            case 11:
                material.SetVector("_BackgroundColor", new Vector4(0.333333f, 1, 1));
                break;
            case 12:
                material.SetVector("_BackgroundColor", new Vector4(1, 0.333333f, 0.333333f));
                break;
            case 13:
                material.SetVector("_BackgroundColor", new Vector4(1, 0.333333f, 1));
                break;
            case 14:
                material.SetVector("_BackgroundColor", new Vector4(1, 1, 0.333333f));
                break;
            case 15:
                material.SetVector("_BackgroundColor", new Vector4(1, 1, 1));
                break;
            default: //Black
                material.SetVector("_BackgroundColor", new Vector4(0, 0, 0));
                break;
        }
    }
}
