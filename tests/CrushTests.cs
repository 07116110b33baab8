/*
 * Plays the Crush scene by swapping neighbouring candies whenever the board is still. The tests
 * check that the game ends once the private count bottomedOutSpecials turns non-zero, that candies
 * land on their cells on a half-scale grid, that a stuck verdict only comes on a refilled board,
 * and that a 2 by 2 board ends without any swap.
 */
using System.Linq;
using System.Reflection;
using EduUtils.GameUtil;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("engine")]
    public class CrushTests
    {
        static CrushCandyElement Candy(GridRep g, int i, int j) { return g[i][j].GetComponentInChildren<CrushCandyElement>(); }

        /// <summary>Every cell holds a candy that is neither falling nor exploding.</summary>
        static bool Settled(GridRep g)
        {
            // Cell k is read as row k / cols, column k % cols; with 4 columns, k = 6 gives row 1,
            // column 2.
            return Enumerable.Range(0, g.rows * g.cols).Select(k => Candy(g, k / g.cols, k % g.cols)).All(c => c != null && !c.isFalling && !c.isBlocking);
        }

        /// <summary>
        /// Counts every exact "Bad click!" line logged so far, so Swap can tell a refused pair by a
        /// rise in the count.
        /// </summary>
        static int BadClicks(Play p) { return p.Log.Count(l => l == "Bad click!"); }

        /// <summary>Tries neighbouring swaps, bottom row first, until one is taken (no "Bad click!").</summary>
        static void Swap(Play p, GridRep g)
        {
            for (int i = g.rows - 1; i >= 0; i--)
                for (int j = 0; j < g.cols; j++)
                    foreach (int[] n in new[] { new[] { i, j + 1 }, new[] { i - 1, j } })
                    {
                        // Each cell tries its right neighbour and then the one above; pairs off
                        // the board or with an unmovable candy are skipped.
                        if (n[0] < 0 || n[1] >= g.cols || !Candy(g, i, j).movable || !Candy(g, n[0], n[1]).movable) continue;
                        int bad = BadClicks(p);
                        p.Click(g[i][j]);
                        // The first click highlights the cell and the second clears it again,
                        // whether the swap is taken or refused.
                        Assert.Equal("highlightCell", g[i][j].GetComponent<SpriteRenderer>().sprite.name);
                        p.Click(g[n[0]][n[1]]);
                        Assert.Equal("normalCell", g[i][j].GetComponent<SpriteRenderer>().sprite.name);
                        if (BadClicks(p) == bad) return;
                    }
            Assert.Fail("no swap found");
        }

        [Fact]
        public void SwapsUntilTheEggHasFlown()
        {
            using (Play p = new Play("Crush", 1))
            {
                GridRep g = p["Grid"].GetComponent<GridRep>();
                Crush crush = p["Crush"].GetComponent<Crush>();
                // The count is read by reflection because the field is private; the loop runs
                // until it turns non-zero.
                FieldInfo flown = typeof(Crush).GetField("bottomedOutSpecials", BindingFlags.NonPublic | BindingFlags.Instance);
                while ((int)flown.GetValue(crush) == 0)
                {
                    p.Until(() => Settled(g) || (int)flown.GetValue(crush) > 0, 30, "a settled board");
                    Host.Step();
                    if (Settled(g) && (int)flown.GetValue(crush) == 0) Swap(p, g);
                    // No result may come before the count changes.
                    Assert.Empty(p.Results);
                }
                Assert.Contains("Bad click!", p.Log);
                p.Ends(1, 10);
            }
        }

        [Fact]
        public void CandiesFallOntoTheCellsOfAScaledGrid()
        {
            using (Play p = new Play(() => { Scenes.Crush(); Host.Find("Grid").transform.localScale = new Vector3(0.5f, 0.5f, 1); }, 1))
            {
                GridRep g = p["Grid"].GetComponent<GridRep>();
                p.Until(() => Settled(g), 30, "a settled board");
                Host.Step();
                Swap(p, g);
                // The board must start moving within the wait, showing the swap took effect.
                p.Until(() => !Settled(g), 1, "the swap");
                p.Until(() => Settled(g), 30, "a settled board");
                for (int i = 0; i < g.rows; i++)
                    for (int j = 0; j < g.cols; j++)
                        Assert.True(Candy(g, i, j).transform.localPosition.magnitude < 0.01f, "candy off cell " + i + "_" + j);
            }
        }

        [Fact]
        public void BoardIsJudgedStuckOnlyOnceRefilled()
        {
            // Swaps on a 3 by 3 board until a result comes; the board must then be full and still,
            // so the stuck verdict did not come mid-refill.
            using (Play p = new Play(() => Scenes.Crush(rows: 3, cols: 3), 4))
            {
                GridRep g = p["Grid"].GetComponent<GridRep>();
                while (p.Results.Count == 0)
                {
                    p.Until(() => Settled(g) || p.Results.Count > 0, 30, "a settled board");
                    Host.Step();
                    if (Settled(g) && p.Results.Count == 0) Swap(p, g);
                }
                Assert.True(Settled(g));
                p.Ends(0, 1);
            }
        }

        [Fact]
        public void BoardWithoutSwapsIsLost()
        {
            // A 2 by 2 board gets no swap at all and must still end, with "No moves!" in the log.
            using (Play p = new Play(() => Scenes.Crush(rows: 2, cols: 2), 1))
            {
                p.Ends(0, 5);
                Assert.Contains(p.Log, l => l.StartsWith("No moves!"));
            }
        }
    }
}
