/*
 * Tests the raisin game. The win test taps each raisin whenever its RaisinController allows it,
 * every 0.05 seconds for up to 300 passes, until die is called, and no raisin may reach the
 * bottom. The lose test taps all three raisins once and then leaves them, expecting three bottom
 * hits and result 0.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class RaiseRaisinsTests
    {
        [Fact]
        public void TappingEveryRaisinUpToTheWaterTopWins()
        {
            using (Play p = new Play("RaiseRaisins", 1))
            {
                GameObject[] raisins = { p["Raisin0"], p["Raisin1"], p["Raisin2"] };
                p.Wait(0.5f);
                p.Click(raisins[0]);
                p.Click(raisins[0]); // still rising: ignored
                // 300 passes of 0.05 seconds cap the waiting at about 15 simulated seconds, and
                // the loop stops early once a result is logged.
                for (int i = 0; i < 300 && p.Results.Count == 0; i++)
                {
                    foreach (GameObject raisin in raisins)
                        if (raisin.GetComponent<RaisinController>().canBeClicked) p.Click(raisin);
                    p.Wait(0.05f);
                }
                p.Ends(1);
                Assert.DoesNotContain("CANDY REACHED BOTTOM", p.Log);
            }
        }

        [Fact]
        public void RaisinsLeftToSinkBackCostEveryLife()
        {
            using (Play p = new Play("RaiseRaisins", 1))
            {
                p.Wait(0.5f);
                p.Click("Raisin0");
                p.Click("Raisin1");
                p.Click("Raisin2");
                // With no further taps, all three raisins must sink within 10 seconds.
                p.Ends(0, 10);
                Assert.Equal(3, p.Log.Count(l => l == "CANDY REACHED BOTTOM"));
            }
        }
    }
}
