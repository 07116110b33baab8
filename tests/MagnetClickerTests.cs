using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class MagnetClickerTests
    {
        /// <summary>Each round, once the item is under the magnet, clicks the magnet if it is metal (or, played badly, if it is waste).</summary>
        static void PlayRounds(Play p, bool well)
        {
            ObjectSequence item = p["Item"].GetComponent<ObjectSequence>();
            Transform t = item.transform;
            while (p.Results.Count == 0)
            {
                p.Until(() => p.Results.Count > 0 || t.position.x > -2 && t.position.x < 0 && t.position.y < -1.9f, 10, "an item under the magnet");
                if (p.Results.Count > 0) break;
                if (item.CurrentChild.name.Contains("metal") == well) p.Click("Magnet");
                p.Until(() => p.Results.Count > 0 || t.position.x < -6, 10, "the next item");
            }
        }

        [Fact]
        public void PullingTheMetalAndLeavingTheWasteWins()
        {
            using (Play p = new Play("MagnetClicker", 1))
            {
                p.Wait(0.3f);
                p.Click("Magnet"); // the item is not under the magnet yet: ignored
                PlayRounds(p, true);
                p.Ends(1);
                Assert.DoesNotContain("BAD OBJECT", p.Log);
                Assert.Equal(4, p.Log.FindAll(l => l == "GOOD OBJECT").Count);
            }
        }

        [Fact]
        public void PullingTheWasteAndMissingTheMetalLoses()
        {
            using (Play p = new Play("MagnetClicker", 1))
            {
                PlayRounds(p, false);
                p.Ends(0);
                Assert.Equal(3, p.Log.FindAll(l => l == "BAD OBJECT").Count);
            }
        }
    }
}
