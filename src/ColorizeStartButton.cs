/*
 * Tints the start sprite with overColor while the pointer is over it and resets it to white on
 * exit.
 */
using UnityEngine;

public class ColorizeStartButton : MonoBehaviour
{
    public SpriteRenderer startRenderer;
    public Color overColor;

    private void OnMouseEnter()
    {
        startRenderer.color = overColor;
    }

    private void OnMouseExit()
    {
        startRenderer.color = Color.white;
    }
}
