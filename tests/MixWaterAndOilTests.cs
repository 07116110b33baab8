/*
 * Fills the glass in a fixed order: water, ink, oil and then the pill. Each item is pressed and
 * then the glass, and the test waits for the next item's flag. The game must end with result 1 and
 * the pill at y -1.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class MixWaterAndOilTests
    {
        [Fact]
        public void WaterInkOilAndPillEndInTheGlass()
        {
            using (Play p = new Play("MixWaterAndOil", 1))
            {
                MixWaterAndOil game = p["Game"].GetComponent<MixWaterAndOil>();
                Host.Down(p["Glass"]);
                // Ink pressed before water must stay fully opaque, and the water bottle must still
                // be the item allowed.
                Host.Down(p["Ink"]);
                Assert.Equal(1f, p["Ink"].GetComponent<SpriteRenderer>().color.a);
                Assert.True(game.canWaterBottleClick);
                Host.Down(p["WaterBottle"]);
                Host.Down(p["Glass"]);
                p.Until(() => game.canInkClick, 3.5f, "ink unlocked");
                Host.Down(p["Ink"]);
                Host.Down(p["Glass"]);
                p.Until(() => game.canOilBottleClick, 5, "oil unlocked");
                Host.Down(p["OilBottle"]);
                Host.Down(p["Glass"]);
                p.Until(() => game.canPillClick, 3.5f, "pill unlocked");
                Host.Down(p["Pill"]);
                Host.Down(p["Glass"]);
                p.Ends(1, 6);
                // Compares to 3 decimal places, because the pill reaches its height through
                // movement.
                Assert.Equal(-1f, p["Pill"].transform.position.y, 3);
            }
        }
    }
}
