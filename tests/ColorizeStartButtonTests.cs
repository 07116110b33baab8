/*
 * Moves the mouse off, onto and off the start button and checks that the sprite is tinted with the
 * script's overColor only while the pointer is over it, and is white otherwise.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class ColorizeStartButtonTests
    {
        [Fact]
        public void TintsTheButtonWhileTheMouseIsOverIt()
        {
            using (Play p = new Play("ColorizeStartButton", 1))
            {
                SpriteRenderer button = p["StartButton"].GetComponent<SpriteRenderer>();
                Color over = p["StartButton"].GetComponent<ColorizeStartButton>().overColor;
                Host.Mouse(4, 3);
                Assert.Equal(Color.white, button.color);
                Host.Mouse(0.5f, 0.2f);
                Assert.Equal(over, button.color);
                Host.Mouse(4, 3);
                Assert.Equal(Color.white, button.color);
            }
        }
    }
}
