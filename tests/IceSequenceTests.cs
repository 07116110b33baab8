/*
 * Tests the ice pattern game by working out the correct piece from the game's own state. Right
 * reads the private currentGoodIce slot through reflection and takes the form shown there and that
 * form's colour index. It returns the single index 0 to 3 among the clickable pieces whose form
 * and colour both match. The win test makes one wrong click and then six right ones. The lose test
 * clicks the three wrong pieces.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class IceSequenceTests
    {
        /// <summary>The one piece below with the form and colour the pattern calls for next.</summary>
        static int Right(IceSequence game)
        {
            FieldInfo next = typeof(IceSequence).GetField("currentGoodIce", BindingFlags.NonPublic | BindingFlags.Instance);
            int slot = (int)next.GetValue(game);
            // The colour is read from the element for that form, because each slot keeps a colour
            // sequence per form.
            uint form = game.forms[slot].CurrentChildIndex;
            uint colour = game.colors[slot].elements[form].CurrentChildIndex;
            // Single throws if no piece matches or more than one does, which fails the test
            // instead of picking one arbitrarily.
            return Enumerable.Range(0, 4).Single(i => game.formsToClick[i].CurrentChildIndex == form
                && game.colorsToClick[i].elements[form].CurrentChildIndex == colour);
        }

        [Fact]
        public void ContinuingThePatternWins()
        {
            using (Play p = new Play("IceSequence", 1))
            {
                IceSequence game = p["Game"].GetComponent<IceSequence>();
                p.Wait(0.1f);
                // The lowest index that is not the right piece.
                GameObject wrong = game.iceToClicks[Enumerable.Range(0, 4).First(i => i != Right(game))];
                p.Click(wrong);
                // Clicking the same wrong piece a second time must not count again: only one BAD
                // CLICK is logged and two Lives children stay active.
                p.Click(wrong);
                Assert.Equal(1, p.Log.Count(l => l == "BAD CLICK"));
                Assert.Equal(2, p["Lives"].transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
                for (int pick = 0; pick < 6; pick++)
                {
                    // Waits up to 5 seconds before each pick, until the game accepts clicks again.
                    p.Until(() => game.canClick, 5, "next pick");
                    p.Click(game.iceToClicks[Right(game)]);
                }
                p.Ends(1);
                Assert.Equal(6, p.Log.Count(l => l == "GOOD CLICK"));
            }
        }

        [Fact]
        public void ThreeWrongPiecesLose()
        {
            using (Play p = new Play("IceSequence", 1))
            {
                IceSequence game = p["Game"].GetComponent<IceSequence>();
                p.Wait(0.1f);
                // Right is read once, so the loop relies on the right piece staying the same while
                // the wrong ones are clicked.
                int right = Right(game);
                for (int i = 0; i < 4; i++)
                    if (i != right) p.Click(game.iceToClicks[i]);
                p.Ends(0);
                Assert.Equal(3, p.Log.Count(l => l == "BAD CLICK"));
                Assert.DoesNotContain("GOOD CLICK", p.Log);
            }
        }
    }
}
