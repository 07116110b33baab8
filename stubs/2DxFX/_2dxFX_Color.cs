// Stand-in for the 2DxFX asset's colour effect: holds the colour it would tint the sprite with.
using UnityEngine;

public class _2dxFX_Color : MonoBehaviour
{
    public Color _Color;
}
