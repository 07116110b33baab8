using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The start button turns overColor while the mouse is over it.</summary>
        [Game]
        public static void ColorizeStartButton()
        {
            Camera();
            GameObject button = Sprite("StartButton", null, 0, 0, 3, 1);
            ColorizeStartButton colorize = button.AddComponent<ColorizeStartButton>();
            colorize.startRenderer = button.GetComponent<SpriteRenderer>();
            colorize.overColor = new Color(1, 0.8f, 0.2f);
        }
    }
}
