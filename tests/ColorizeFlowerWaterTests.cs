/*
 * Plays the ColorizeFlowerWater scene in its fixed order: glass, bottle, flower and perfume, each
 * item followed by the glass. After each pour it checks that the next item unlocks, and finally
 * that the clock's hour hand moves once the flower head starts colouring.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class ColorizeFlowerWaterTests
    {
        [Fact]
        public void PouringFlowerAndPerfumeColoursTheFlower()
        {
            using (Play p = new Play("ColorizeFlowerWater", 1))
            {
                ColorizeFlowerWater game = p["Game"].GetComponent<ColorizeFlowerWater>();
                // Clicking the glass first unlocks the bottle, which still sits at y -2.
                p.Click("Glass");
                Assert.True(game.canBottleClick);
                Assert.Equal(-2f, p["Bottle"].transform.position.y);
                p.Click("Bottle");
                p.Click("Glass");
                p.Until(() => game.canFlowerClick, 3, "flower unlocked");
                Assert.Equal(1u, p["Bottle"].GetComponent<EduUtils.Visual.ObjectSequence>().CurrentChildIndex);
                p.Click("Flower");
                p.Click("Glass");
                p.Until(() => game.canPerfumeClick, 2, "perfume unlocked");
                Assert.True(p["FlowerInGlass"].activeSelf);
                p.Click("Perfume");
                p.Click("Glass");
                Animator head = p["FlowerInGlass/Head"].GetComponent<Animator>();
                p.Until(() => head.state == "coloreaza_floare", 6, "first turn of the clock");
                Transform hour = p["Clock/Hour"].transform;
                // Two readings 0.05 apart must differ, so the hand turns while the colouring
                // plays.
                float z = hour.eulerAngles.z;
                p.Wait(0.05f);
                Assert.NotEqual(z, hour.eulerAngles.z);
                p.Ends(1, 6);
            }
        }
    }
}
