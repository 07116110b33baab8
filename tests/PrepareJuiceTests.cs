/*
 * Makes four drinks from orders the game writes to the log, as lines that start with a kind such
 * as "Sirup to use: ". Asked takes the last such line for a kind and returns the row item whose
 * name, or whose ObjectSequence's current child name, matches. From round 2 a fruit is added and
 * from round 3 a straw. Each step waits on the game's flag, and ice ends every drink.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class PrepareJuiceTests
    {
        /// <summary>The item of the row (Sirup0.., Fruit0.., straws) that the last spoken order names.</summary>
        static GameObject Asked(Play p, string what, string[] row)
        {
            // The name starts after the kind plus the 9 characters of " to use: ", so "Fruit to
            // use: " is cut at 5 + 9 = 14.
            string said = p.Log.Last(l => l.StartsWith(what + " to use: ")).Substring(what.Length + 9);
            return row.Select(n => p[n]).First(go => go.name == said
                || (go.GetComponent<ObjectSequence>() != null && go.GetComponent<ObjectSequence>().CurrentChild.name == said));
        }

        [Fact]
        public void FourDrinksMadeByTheSpokenOrder()
        {
            using (Play p = new Play("PrepareJuice", 1))
            {
                PrepareJuice game = p["Game"].GetComponent<PrepareJuice>();
                // Counts the order lines written so far for a kind.
                System.Func<string, int> said = what => p.Log.Count(l => l.StartsWith(what + " to use"));
                string[] sirups = { "Sirup0", "Sirup1", "Sirup2" }, fruits = { "Fruit0", "Fruit1", "Fruit2" };
                string[] straws = { "StrawRed", "StrawBlue", "StrawGreen" };
                p.Wait(1);
                // Replay repeats the current order, so two Sirup lines exist before the first
                // drink.
                p.Click("Replay");
                Assert.Equal(2, said("Sirup"));
                for (int round = 1; round <= 4; round++)
                {
                    // Round n waits until more than n Sirup lines exist, counting the extra line
                    // from the replay.
                    p.Until(() => game.canClick && said("Sirup") > round, 9, "order " + round);
                    GameObject sirup = Asked(p, "Sirup", sirups);
                    if (round == 1)
                    {
                        // In round 1 a different sirup is clicked first, and the last log line
                        // must then be BAD CLICK.
                        p.Click(sirups.Select(n => p[n]).First(go => go != sirup));
                        Assert.Equal("BAD CLICK", p.Log.Last());
                    }
                    p.Click(sirup);
                    p.Click("Glass");
                    if (round >= 2)
                    {
                        p.Until(() => game.canFruitClick, 4, "fruit");
                        p.Click(Asked(p, "Fruit", fruits));
                        p.Click("Glass");
                    }
                    if (round >= 3)
                    {
                        p.Until(() => game.canStrawClick, 2, "straw");
                        p.Click(Asked(p, "Straw", straws));
                        p.Click("Glass");
                    }
                    p.Until(() => game.canIceClick, 4, "ice");
                    p.Click("Ice");
                    p.Click("Glass");
                }
                p.Ends(1, 9);
            }
        }
    }
}
