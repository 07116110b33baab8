/*
 * Tests the lamp puzzle by clicking a Set0 piece and then a lamp slot. Piece looks through Set0's
 * active children for the one whose ObjectSequence currently shows a child with the given name.
 * With the default lives, dropping partA on the partB slot logs bad click and hides Life2, and the
 * puzzle can still be finished. With one life, set through Scenes.LampPuzzle, the same move ends
 * the game with 0.
 */
using System.Linq;
using EduUtils.Visual;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class LampPuzzleTests
    {
        /// <summary>The shown variant of a visible Set0 piece with the given name.</summary>
        static GameObject Piece(Play p, string part)
        {
            // First throws when no active piece currently shows that part.
            return p["AllSets/Set0"].transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
                .Select(t => t.GetComponent<ObjectSequence>().CurrentChild).First(c => c.name == part);
        }

        [Fact]
        public void FillsEverySlotAfterOneWrongSlot()
        {
            using (Play p = new Play("LampPuzzle", 1))
            {
                p.Wait(0.1f);
                p.Click(Piece(p, "partA"));
                // partA goes to the partB slot, which is the wrong one.
                p.Click("Lamp/partB");
                Assert.Contains("bad click", p.Log);
                Assert.False(p["Lives/Life2"].activeSelf);
                // The test expects partA to be still held after the wrong slot, so it goes
                // straight to its own slot.
                p.Click("Lamp/partA");
                p.Click(Piece(p, "partB"));
                p.Click("Lamp/partB");
                Assert.Equal(2, p.Log.Count(l => l == "good click"));
                // Both good clicks must show the full lamp before die is called.
                Assert.True(p["LampFull"].activeSelf);
                p.Ends(1);
            }
        }

        [Fact]
        public void LosesOnAWrongSlotWithTheLastLife()
        {
            using (Play p = new Play(() => Scenes.LampPuzzle(lives: 1), 1))
            {
                p.Wait(0.1f);
                p.Click(Piece(p, "partA"));
                p.Click("Lamp/partB");
                Assert.Contains("END GAME BAD", p.Log);
                p.Ends(0);
            }
        }
    }
}
