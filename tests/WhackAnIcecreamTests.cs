/*
 * Plays two rounds of the ice cream game. A glass clicked before the rope comes down must log
 * nothing. In each round it waits for canClick and clicks the glass under the rope.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class WhackAnIcecreamTests
    {
        [Fact]
        public void TapsTheGlassUnderTheRopeInEachRound()
        {
            using (Play p = new Play("WhackAnIcecream", 1))
            {
                WhackAnIcecream game = p["Game"].GetComponent<WhackAnIcecream>();
                p.Wait(0.5f);
                // This click comes too early and must be ignored.
                p.Click("Glass0");
                Assert.Empty(p.Log);
                for (int round = 1; round <= 2; round++)
                {
                    p.Until(() => game.canClick, 8, "rope down");
                    float x = p["Rope"].transform.position.x;
                    // Takes the first glass whose x is within 0.01 of the rope's x.
                    GameObject glass = game.glasses.First(g => System.Math.Abs(g.transform.position.x - x) < 0.01f);
                    p.Click(glass);
                    Assert.Equal(round, p.Log.Count(l => l == "GOOD CLICK"));
                }
                Assert.DoesNotContain("BAD CLICK", p.Log);
                p.Ends(1);
            }
        }
    }
}
