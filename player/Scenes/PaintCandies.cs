using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// A tutorial (yellow, candy, red, candy, plate), then each candy is painted with one or two
        /// of the paints and put on the plate. The brush follows the mouse.
        /// </summary>
        [Game]
        public static void PaintCandies()
        {
            Camera();
            PaintCandies game = Add<PaintCandies>(Obj("Game"));
            game.goodFX = Clip("good");
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.helpingHand = Hand();

            string[] paints = { "PaintY", "PaintR", "PaintB" };
            game.paints = new GameObject[paints.Length];
            game.paintRenderers = new SpriteRenderer[paints.Length];
            for (int i = 0; i < paints.Length; i++)
            {
                game.paints[i] = Sprite(paints[i], null, -5 + 2 * i, 3);
                game.paintRenderers[i] = game.paints[i].GetComponent<SpriteRenderer>();
            }

            game.candies = new[] { Seq("Candy0", 7, null, -4, -1), Seq("Candy1", 7, null, -2, -1), Seq("Candy2", 7, null, 0, -1) };
            game.plate = Sprite("Plate", null, 4, -3, 4, 1.5f);
            game.candiesOnPlatePositions = new Transform[game.candies.Length];
            for (int i = 0; i < game.candies.Length; i++)
                game.candiesOnPlatePositions[i] = Obj("Spot" + i, game.plate, -1.2f + 1.2f * i, 0.2f).transform;

            game.brush = Seq("Brush", 4);
            game.brush.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
}
