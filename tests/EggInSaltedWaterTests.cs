/*
 * Plays the egg-in-salted-water game to a win by pressing objects with Host.Down. Between steps it
 * waits on the game's can…Click flags, because each step only unlocks after the previous animation
 * ends. Along the way it checks the bottle's start height, the egg's height after it sinks in
 * plain water and that the glass stays locked while salt is poured. It then stirs and drops the
 * egg again, which must end with result 1.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class EggInSaltedWaterTests
    {
        [Fact]
        public void TheEggFloatsInSaltedWater()
        {
            using (Play p = new Play("EggInSaltedWater", 1))
            {
                EggInSaltedWater game = p["Game"].GetComponent<EggInSaltedWater>();
                Host.Down(p["Glass"]);
                // Pressing the glass before anything is picked must leave the bottle at its start
                // height.
                Assert.Equal(-2f, p["Bottle"].transform.position.y);
                Host.Down(p["Bottle"]);
                Host.Down(p["Glass"]);
                // The number is the simulated-second budget: Until fails with the given text if
                // the flag is still false by then.
                p.Until(() => game.canEggClick, 2, "egg unlocked");
                Host.Down(p["Egg"]);
                Host.Down(p["Glass"]);
                p.Until(() => game.canEggClick, 4, "egg sunk");
                Assert.Equal(-1f, p["Egg"].transform.position.y, 3);
                Host.Down(p["Egg"]);
                Host.Down(p["EggSpot"]);
                Host.Down(p["SaltBox"]);
                Assert.False(game.canGlassClick);
                p.Wait(1.5f);
                // Three spoonfuls. After the first two the salt box unlocks again, and after the
                // third the stick unlocks instead, which is what the ternary in the wait checks.
                for (int i = 0; i < 3; i++)
                {
                    Host.Down(p["SaltBox"]);
                    Host.Down(p["Glass"]);
                    p.Until(() => i < 2 ? game.canSaltBoxClick : game.canStickClick, 5, "spoon back");
                }
                Host.Down(p["Stick"]);
                // The mouse targets lie 2 units outside each arrow. Five alternating moves go
                // left, right, left, right, left.
                float left = p["ArrowL"].transform.position.x - 2, right = p["ArrowR"].transform.position.x + 2;
                for (int i = 0; i < 5; i++)
                    Host.Mouse(i % 2 == 0 ? left : right, p["ArrowL"].transform.position.y);
                p.Until(() => game.canEggClick, 1, "salt stirred");
                Host.Down(p["Egg"]);
                Host.Down(p["Glass"]);
                // Allows up to 20 simulated seconds for the single die call, which must carry 1.
                p.Ends(1, 20);
            }
        }
    }
}
