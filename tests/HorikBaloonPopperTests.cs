/*
 * Drives the balloon game by reading the popper's private activeRows list through reflection and
 * clicking balloons in its rows. The win test first clicks the second row's odd balloon and checks
 * that no shot starts. It then shoots the front row's badBaloon eight times. The lose test pops
 * only the front row's other balloons and expects two bad pops, a bad exit and result 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EduUtils.Visual;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class HorikBaloonPopperTests
    {
        /// <summary>The rows still to be shot, front row first.</summary>
        static List<BaloonRow> Rows(Play p)
        {
            // If the field is renamed, GetField returns null and the GetValue call on the next
            // line throws, failing the test.
            FieldInfo rows = typeof(HorikBaloonPopper).GetField("activeRows", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<BaloonRow>)rows.GetValue(p["Popper"].GetComponent<HorikBaloonPopper>());
        }

        [Fact]
        public void ShootingTheOddBalloonOfEveryRowWins()
        {
            using (Play p = new Play("HorikBaloonPopper", 1))
            {
                // Waits up to 3 simulated seconds for two rows to be active, so that a row other
                // than the front one can be clicked.
                p.Until(() => Rows(p).Count == 2, 3);
                p.Click(Rows(p)[1].badBaloon.gameObject);
                Assert.DoesNotContain("shoot start!", p.Log);
                for (int row = 0; row < 8; row++)
                {
                    // Each shot waits for a front row, since the list can be empty between rows.
                    p.Until(() => Rows(p).Count > 0, 3);
                    p.Click(Rows(p)[0].badBaloon.gameObject);
                }
                p.Ends(1);
                Assert.Equal(8, p.Log.Count(l => l == "good pop!"));
                Assert.Contains("sgould not ask more!", p.Log);
                Assert.DoesNotContain("bad exit!", p.Log);
            }
        }

        [Fact]
        public void WrongBalloonsAndAnEscapedRowLose()
        {
            using (Play p = new Play("HorikBaloonPopper", 1))
            {
                p.Until(() => Rows(p).Count > 0, 1);
                BaloonRow front = Rows(p)[0];
                // Every balloon of the front row except the odd one. The log check below expects
                // exactly two of these.
                foreach (ObjectSequence baloon in front.baloons.Where(b => b != front.badBaloon))
                {
                    p.Click(baloon.gameObject);
                    // Half a second between pops.
                    p.Wait(0.5f);
                }
                p.Ends(0);
                Assert.Equal(2, p.Log.Count(l => l == "bad pop!"));
                Assert.Contains("bad exit!", p.Log);
            }
        }
    }
}
