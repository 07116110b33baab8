/*
 * Grid and random-number helpers for the games. GridRep reads its grid from its children in Awake
 * and then answers neighbour questions about GridPoint positions, so the indexer works only after
 * Awake. Randomizer draws ints from an inclusive range through a RandomRule. The plain rule blocks
 * each drawn value until Reset, and SemiRandom only avoids the value drawn just before. getRandom
 * refills an empty pool when reset is allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// A place on a grid: x is the row (0 at the top), y the column.
    /// </summary>
    [Serializable]
    public struct GridPoint
    {
        public int x;
        public int y;

        public GridPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    /// <summary>
    /// A grid read from the hierarchy: each child of this GameObject is a row, top to bottom, and each
    /// child of a row is a cell, left to right.
    /// </summary>
    public class GridRep : MonoBehaviour
    {
        public int rows;
        public int cols;
        private GameObject[][] cells;

        void Awake()
        {
            rows = transform.childCount;
            // Rows may differ in length and cols is the longest one: with rows of 3, 2 and 4
            // cells, cols is 4.
            cols = 0;
            cells = new GameObject[rows][];
            for (int i = 0; i < rows; i++)
            {
                Transform row = transform.GetChild(i);
                cells[i] = new GameObject[row.childCount];
                for (int j = 0; j < row.childCount; j++)
                {
                    cells[i][j] = row.GetChild(j).gameObject;
                }
                cols = Math.Max(cols, row.childCount);
            }
        }

        /// <summary>
        /// Returns the stored row array itself, so callers share it; a row outside 0 to rows - 1
        /// throws.
        /// </summary>
        public GameObject[] this[int row]
        {
            get { return cells[row]; }
        }

        public bool hasAbove(GridPoint p)
        {
            return p.x > 0;
        }

        public bool hasBelow(GridPoint p)
        {
            return p.x < rows - 1;
        }

        public bool hasToLeft(GridPoint p)
        {
            return p.y > 0;
        }

        /// <summary>
        /// Compares against cols, the longest row's length, not the length of row p.x.
        /// </summary>
        public bool hasToRight(GridPoint p)
        {
            return p.y < cols - 1;
        }

        public bool isNeighbor(GridPoint a, GridPoint b)
        {
            // Manhattan distance of exactly 1: (2,3) and (2,4) are neighbours, (2,3) and (3,4) are
            // not, and a point is never its own neighbour.
            return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) == 1;
        }

        /// <summary>
        /// Yields the side neighbours, plus diagonals when asked, in dx-then-dy order, dropping any
        /// outside rows by cols; corner (0,0) with diagonals yields (0,1), (1,0) and (1,1).
        /// </summary>
        public IEnumerable<GridPoint> getNeighbors(GridPoint p, bool diagonals)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (dx == 0 && dy == 0)
                        continue;
                    if (dx != 0 && dy != 0 && !diagonals)
                        continue;
                    GridPoint n = new GridPoint(p.x + dx, p.y + dy);
                    if (n.x >= 0 && n.x < rows && n.y >= 0 && n.y < cols)
                        yield return n;
                }
            }
        }
    }

    /// <summary>
    /// Draws ints from an inclusive range, following its rule (no repeats until Reset by default).
    /// </summary>
    public class Randomizer
    {
        private readonly bool reset;
        private readonly int min;
        private readonly int max;
        public RandomizerRules.RandomRule randomRule;

        public Randomizer(int min, int max, bool reset = true)
            : this(min, max, reset, new RandomizerRules.RandomRule())
        {
        }

        /// <summary>
        /// Covers each array index: a length-4 array draws 0 to 3; an empty array gives 0 to -1, an
        /// empty pool, so getRandom throws even after a refill.
        /// </summary>
        public Randomizer(System.Array array, bool reset = true)
            : this(0, array.Length - 1, reset)
        {
        }

        private Randomizer(int min, int max, bool reset, RandomizerRules.RandomRule rule)
        {
            this.min = min;
            this.max = max;
            this.reset = reset;
            randomRule = rule;
            randomRule.setRange(min, max);
        }

        /// <summary>
        /// Lets the caller pick the rule class, such as SemiRandom, over the same 0 to Length - 1
        /// range; the private constructor hands the range to the rule through setRange.
        /// </summary>
        public static Randomizer CreateRandomizer<T>(System.Array array, bool reset) where T : RandomizerRules.RandomRule, new()
        {
            return new Randomizer(0, array.Length - 1, reset, new T());
        }

        public int Min
        {
            get { return min; }
        }

        public int Max
        {
            get { return max; }
        }

        public int getRandom()
        {
            return getRandom(reset);
        }

        /// <summary>
        /// Draws a value. When none is left the pool is refilled first if reset, else it throws.
        /// </summary>
        public int getRandom(bool reset)
        {
            // An empty pool throws when reset is false; otherwise Reset clears only the blocked
            // values, so removed ones stay out, and draw picks from the rest. With 0 to 2 and
            // reset, three draws give each value once in random order, and the fourth starts a new
            // round and may repeat the third.
            if (!randomRule.hasNumbersLeft())
            {
                if (!reset)
                    throw new InvalidOperationException("Randomizer " + min + ".." + max + " has no numbers left");
                randomRule.Reset();
            }
            return randomRule.draw();
        }
    }

    public class RandomizerRules
    {
        /// <summary>
        /// The plain rule: drawn and blocked values stay out until Reset, removed values for good.
        /// </summary>
        public class RandomRule
        {
            protected int min;
            /// <summary>
            /// max starts at -1, so before setRange the range 0 to -1 is empty and the pool has
            /// nothing.
            /// </summary>
            protected int max = -1;
            /// <summary>
            /// blocked holds values drawn or blocked since the last Reset; removed holds values
            /// kept out for good, because Reset clears only blocked.
            /// </summary>
            private readonly HashSet<int> blocked = new HashSet<int>();
            private readonly HashSet<int> removed = new HashSet<int>();
            private int lastBlock = -1;
            /// <summary>
            /// hasDrawn tells whether lastDrawn holds a real draw, so its default 0 is not taken as
            /// one.
            /// </summary>
            protected bool hasDrawn;
            protected int lastDrawn;

            internal void setRange(int min, int max)
            {
                this.min = min;
                this.max = max;
            }

            protected bool isRemoved(int v)
            {
                return removed.Contains(v);
            }

            /// <summary>
            /// The values the next draw can give.
            /// </summary>
            protected virtual List<int> pool()
            {
                List<int> values = new List<int>();
                for (int v = min; v <= max; v++)
                {
                    if (!blocked.Contains(v) && !removed.Contains(v))
                        values.Add(v);
                }
                return values;
            }

            public int getNumbersLeft()
            {
                return pool().Count;
            }

            public bool hasNumbersLeft()
            {
                return getNumbersLeft() > 0;
            }

            public void Reset()
            {
                blocked.Clear();
            }

            public void addBlock(int v)
            {
                blocked.Add(v);
                lastBlock = v;
            }

            /// <summary>
            /// Puts v into removed, which Reset does not clear, so v leaves the range for good; it
            /// does not undo addBlock.
            /// </summary>
            public void removeBlock(int v)
            {
                removed.Add(v);
            }

            /// <summary>
            /// Returns -1 until the first addBlock and afterwards the last value blocked, which
            /// includes every value draw returns.
            /// </summary>
            public int getLastBlock()
            {
                return lastBlock;
            }

            internal int draw()
            {
                List<int> values = pool();
                if (values.Count == 0)
                    throw new InvalidOperationException("Randomizer " + min + ".." + max + " has no numbers left");
                // Random.Range with int arguments excludes the upper bound, so each index from 0
                // to Count - 1 is equally likely.
                int v = values[UnityEngine.Random.Range(0, values.Count)];
                // Blocking the drawn value is what prevents repeats under the plain rule;
                // SemiRandom's pool ignores blocked and uses lastDrawn instead.
                addBlock(v);
                hasDrawn = true;
                lastDrawn = v;
                return v;
            }
        }

        /// <summary>
        /// Never runs dry: a draw avoids only the value drawn just before.
        /// </summary>
        public class SemiRandom : RandomRule
        {
            protected override List<int> pool()
            {
                List<int> values = new List<int>();
                for (int v = min; v <= max; v++)
                {
                    // Blocks are ignored here, so Reset and addBlock change nothing for this rule;
                    // with 0 to 2 and a last draw of 1, the pool is 0 and 2.
                    if (!isRemoved(v) && !(hasDrawn && v == lastDrawn))
                        values.Add(v);
                }
                // A one-value range lets the last value back in: with 5 to 5, every draw after the
                // first still gives 5. Only when every value is removed does the pool stay empty.
                if (values.Count == 0 && hasDrawn && !isRemoved(lastDrawn))
                    values.Add(lastDrawn);
                return values;
            }
        }
    }
}
