/*
 * Tests the bouquet game for both outcomes by choosing option slots against the small bouquet's
 * FlowerSet. For stage 0, 1 or 2, Slot returns the active one of that group's three slots whose
 * ObjectSequence index equals, or differs from, the small bouquet's flower, paper or bow index.
 * The win test builds three matching bouquets. The lose test builds three bouquets that have a
 * wrong flower.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class FlowerGameTests
    {
        /// <summary>
        /// Name prefixes of the option groups, indexed by stage. Slots are the prefix plus 0 to 2,
        /// so stage 1 slot 2 is PaperOpt2.
        /// </summary>
        static readonly string[] Groups = { "FlowerOpt", "PaperOpt", "BowOpt" };

        /// <summary>The shown slot of a group whose value is (or, when !right, is not) the small bouquet's.</summary>
        static GameObject Slot(Play p, int stage, bool right)
        {
            FlowerSet small = p["SmallFlower"].GetComponent<FlowerSet>();
            // Picks the target for the stage from the array: 0 uses flowerIndex, 1 uses paperIndex
            // and 2 uses bowIndex.
            int target = new[] { small.flowerIndex, small.paperIndex, small.bowIndex }[stage];
            // First throws when no active slot fits, which fails the test.
            return Enumerable.Range(0, 3).Select(i => p[Groups[stage] + i])
                .First(go => go.activeSelf && (go.GetComponent<ObjectSequence>().CurrentChildIndex == target) == right);
        }

        [Fact]
        public void MatchingThreeBouquetsWins()
        {
            using (Play p = new Play("FlowerGame", 1))
            {
                p.Wait(0.1f);
                // Checking before any option is chosen must log nothing.
                p.Click("CheckBtn");
                Assert.Empty(p.Log);
                for (int character = 0; character < 3; character++)
                {
                    // The Character sequence index tracks the bouquet being made: 0, then 1, then
                    // 2.
                    Assert.Equal(character, (int)p["Character"].GetComponent<ObjectSequence>().CurrentChildIndex);
                    for (int stage = 0; stage < 3; stage++) p.Click(Slot(p, stage, true));
                    p.Click("CheckBtn");
                    // Goes on once FlowerOpt0 is shown again for the next bouquet, or once die has
                    // been called after the last one.
                    p.Until(() => p["FlowerOpt0"].activeSelf || p.Results.Count > 0, 2, "next bouquet");
                }
                p.Ends(1);
                Assert.Equal(3, p.Log.Count(l => l == "Good flower"));
                Assert.DoesNotContain("Bad flower", p.Log);
            }
        }

        [Fact]
        public void ThreeWrongBouquetsLose()
        {
            using (Play p = new Play("FlowerGame", 1))
            {
                p.Wait(0.1f);
                for (int tries = 0; tries < 3; tries++)
                {
                    p.Click(Slot(p, 0, false));
                    p.Click(Slot(p, 1, true));
                    p.Click(Slot(p, 2, true));
                    p.Click("CheckBtn");
                    // Two simulated seconds between tries, so that each check is handled before
                    // the next picks.
                    p.Wait(2);
                }
                p.Ends(0);
                Assert.Equal(3, p.Log.Count(l => l == "Bad flower"));
            }
        }
    }
}
