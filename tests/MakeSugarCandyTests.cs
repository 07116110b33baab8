/*
 * Makes two candies. For each it clicks the sugar box, the strawberry box and the stick holder,
 * clicking the machine after each box, and then moves the mouse from x -6 to x 6 at y -3. The loop
 * counts down, so Slot1 is filled before Slot0. Each slot counts as filled once its SpriteRenderer
 * is enabled.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class MakeSugarCandyTests
    {
        [Fact]
        public void SugarStrawberryAndAShakeFillEverySlot()
        {
            using (Play p = new Play("MakeSugarCandy", 1))
            {
                MakeSugarCandy game = p["Game"].GetComponent<MakeSugarCandy>();
                p.Wait(0.5f);
                // Clicking the machine before any sugar is added must leave canSugarMachineClick
                // false.
                p.Click("Machine");
                Assert.False(game.canSugarMachineClick);
                for (int slot = 1; slot >= 0; slot--)
                {
                    p.Until(() => game.canSugarClick, 5, "sugar box");
                    p.Click("SugarBox");
                    p.Click("Machine");
                    p.Until(() => game.canStrawberryClick, 6, "strawberry box");
                    p.Click("StrawberryBox");
                    p.Click("Machine");
                    p.Until(() => game.canStickHolderClick, 5, "stick holder");
                    p.Click("StickHolder");
                    Host.Mouse(-6, -3);
                    Host.Mouse(6, -3);
                    // Waits up to 5 seconds for the slot's SpriteRenderer to be enabled, which
                    // marks that candy as done.
                    p.Until(() => p["Slot" + slot].GetComponent<SpriteRenderer>().enabled, 5, "candy " + slot);
                }
                p.Ends(1);
            }
        }
    }
}
