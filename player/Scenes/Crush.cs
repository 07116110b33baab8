using EduUtils.GameUtil;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Match three: click two neighbouring cells of Grid (Grid/row{i}/cell_{i}_{j}) to swap their
        /// candies into a line of three. An egg that reaches the bottom row flies to EggSlot0; once
        /// enough eggs have flown the game ends, won while a swap is still possible. One egg ends it,
        /// and the generator starts past 40 candies, so the egg comes within the first fills.
        /// </summary>
        [Game]
        public static void Crush(int rows = 6, int cols = 6)
        {
            Camera();
            Crush crush = Obj("Crush").AddComponent<Crush>();
            crush.goodFX = Clip("good");
            crush.popFX = Clip("pop");
            crush.badFX = Clip("bad");
            crush.clickFX = Clip("click");
            crush.normalCell = new Sprite { name = "normalCell" };
            crush.highlightCell = new Sprite { name = "highlightCell" };
            crush.grid = CandyGrid("Grid", rows, cols, 2);
            foreach (Transform row in crush.grid.transform)
                foreach (Transform cell in row) cell.GetComponent<SpriteRenderer>().sprite = crush.normalCell;
            crush.invisibleGrid = CandyGrid("SpawnGrid", rows, cols, 2 + rows);
            crush.specialTargetPositions = new[] { Obj("EggSlot0", null, 5, 3).transform };
            crush.specialAnimator = Obj("EggAnimator").AddComponent<EggAnimator>();
            crush.toBottomOutSpecialBeforeEnd = 1;

            BrarilinCandyGenerator generator = Obj("Generator").AddComponent<BrarilinCandyGenerator>();
            generator.candiePrefabs = new CrushCandyElement[4];
            for (int t = 0; t < 4; t++) generator.candiePrefabs[t] = Candy("Candy" + (char)('A' + t), t, true);
            generator.specialPrefabs = new CrushCandyElement[] { Candy("Egg", 4, false) };
            generator.given = 41;
            crush.generator = generator;
        }

        /// <summary>GridRep → rows → cells, cell (i, j) one unit right and down from the grid's corner.</summary>
        static GridRep CandyGrid(string name, int rows, int cols, float top)
        {
            GameObject grid = Obj(name, null, -(cols - 1) / 2f, top);
            for (int i = 0; i < rows; i++)
            {
                GameObject row = Obj("row" + i, grid, 0, -i);
                for (int j = 0; j < cols; j++) Sprite("cell_" + i + "_" + j, row, j, 0);
            }
            return grid.AddComponent<GridRep>();
        }

        /// <summary>A candy prefab with its explosion child, whose clip reports the end of the explosion.</summary>
        static BrarilinCrushElement Candy(string name, int type, bool normal)
        {
            GameObject candy = Obj(name);
            candy.AddComponent<SpriteRenderer>();
            BrarilinCrushElement element = candy.AddComponent<BrarilinCrushElement>();
            element.type = type;
            element.matchable = normal;
            element.movable = normal;
            GameObject explosion = Obj("explosion", candy);
            explosion.AddComponent<SpriteRenderer>();
            Animator animator = explosion.AddComponent<Animator>();
            animator.enabled = false;
            animator.clip = new AnimationClip { name = "explode", length = 0.3f };
            animator.clip.events = new[] { new AnimationEvent { time = 0.25f, functionName = "dispatchAnimDoneEvent" } };
            element.explosionObject = explosion;
            element.explosionAnimation = animator;
            element.explosionEvent = explosion.AddComponent<ExplosionEvent>();
            explosion.SetActive(false);
            return Prefab(element);
        }
    }
}
