/*
 * Adds an asset menu entry for named palettes of seven colours, which default to red through
 * white, plus a hue shift speed.
 */
using System.Diagnostics.Contracts;
using UnityEngine;

[CreateAssetMenu(fileName = "New Pallette", menuName = "Pallette")]
public class Pallette : ScriptableObject
{
    public string PalletteName;

    public Color Color0 = Color.red;
    public Color Color1 = Color.yellow;
    public Color Color2 = Color.green;
    public Color Color3 = Color.cyan;
    public Color Color4 = Color.blue;
    public Color Color5 = Color.magenta;
    public Color Color6 = Color.white;
    public float HueShiftSpeed;
}
