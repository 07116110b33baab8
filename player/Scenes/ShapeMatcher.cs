/*
 * Sets up the shape matching game: a shape prefab holding the three shape states, three boxes that
 * each show one of the same shapes over a lid, and two corner points for the spawn area. The upper
 * limit sits at x -4, y 3 and the lower at x 4, y -1.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Select a spawned shape and the box showing the same shape.</summary>
        [Game]
        public static void ShapeMatcher(int lives = 3)
        {
            string[] shapes = { "circle", "square", "star" };
            ShapeMatcher game = Obj("Game").AddComponent<ShapeMatcher>();
            game.lifeHUD = Lives(lives);
            game.minimumRangeBetweenShapes = 0.95f;
            game.toAsk = 2;
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            // The prefab and every box use the same shapes array, so a state index means the same
            // shape in both.
            game.shapePrefab = Prefab(States(Obj("Shape"), true, shapes));
            game.goodEffectPrefab = Effect("GoodEffect");
            game.boxes = new ObjectSequence[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject box = Sprite("Box" + i, null, -3 + 3 * i, -4, 2, 2);
                Obj("Lid", box).AddComponent<SpriteRenderer>();
                game.boxes[i] = States(box, false, shapes);
                // Box shapes get sortingOrder 2, so they draw above the lid, whose new
                // SpriteRenderer keeps the default order 0 on the same layer.
                foreach (GameObject shape in game.boxes[i].children) shape.GetComponent<SpriteRenderer>().sortingOrder = 2;
            }
            game.upperSpawnLimit = Obj("UpperSpawnLimit", null, -4, 3).transform;
            game.lowerSpawnLimit = Obj("LowerSpawnLimit", null, 4, -1).transform;
        }
    }
}
