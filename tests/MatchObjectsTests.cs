/*
 * Tests the object-matching game. Main shows an object in a form, and Opt0 to Opt2 show objects in
 * forms, each form being a nested ObjectSequence. Option returns the option with Main's object in
 * Main's form, or in another form, or null if there is none. The win test picks a near miss twice,
 * expecting only one life lost, and then wins three rounds. The lose test picks a near miss with a
 * single life.
 */
using System.Linq;
using EduUtils.Visual;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class MatchObjectsTests
    {
        /// <summary>The option showing Main's object in Main's form, or the one showing it in another form.</summary>
        static GameObject Option(Play p, bool sameForm)
        {
            ObjectSequence main = p["Main"].GetComponent<ObjectSequence>();
            // The form is the index of the sequence nested inside Main's current child.
            uint form = main.CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex;
            for (int i = 0; i < 3; i++)
            {
                ObjectSequence option = p["Opt" + i].GetComponent<ObjectSequence>();
                if (option.CurrentChildIndex == main.CurrentChildIndex
                    && (option.CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex == form) == sameForm)
                    return option.gameObject;
            }
            // A null reaches Click and makes the test fail when the round has no such option.
            return null;
        }

        static bool CanClick(Play p) { return p["Game"].GetComponent<MatchObjects>().canClick; }

        [Fact]
        public void WinsEveryRoundAfterANearMissTwice()
        {
            using (Play p = new Play("MatchObjects", 1))
            {
                p.Until(() => CanClick(p), 1);
                GameObject nearMiss = Option(p, false);
                p.Click(nearMiss);
                // The repeated wrong click counts once: Life2 is hidden while Life1 is still
                // shown.
                p.Click(nearMiss);
                Assert.Equal(1, p.Log.Count(l => l == "BAD CLICK"));
                Assert.False(p["Lives/Life2"].activeSelf);
                Assert.True(p["Lives/Life1"].activeSelf);
                for (int round = 0; round < 3; round++)
                {
                    // Each round waits up to 5 seconds for canClick before Option reads the new
                    // objects.
                    p.Until(() => CanClick(p), 5, "round " + round);
                    p.Click(Option(p, true));
                }
                Assert.Equal(3, p.Log.Count(l => l == "GOOD CLICK"));
                p.Ends(1);
            }
        }

        [Fact]
        public void LosesOnAWrongPickWithTheLastLife()
        {
            using (Play p = new Play(() => Scenes.MatchObjects(lives: 1), 1))
            {
                p.Until(() => CanClick(p), 1);
                p.Click(Option(p, false));
                Assert.Contains("END GAME BAD", p.Log);
                p.Ends(0);
            }
        }
    }
}
