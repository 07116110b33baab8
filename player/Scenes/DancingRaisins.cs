/*
 * Builds the raisin scene: a camera, the game with its clips and hand, three clickable two-state
 * raisins with a bottom spot each, and a hidden splash.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Raisins wait under the glass; a tapped raisin drops in, sinks to its bottom spot and rises.</summary>
        [Game]
        public static void DancingRaisins()
        {
            Camera();
            DancingRaisins game = Add<DancingRaisins>(Obj("Game"));
            game.goodFX = Clip("good");
            game.splashFX = Clip("splash");
            game.clickFX = Clip("click");
            game.helpingHand = Hand();

            game.raisins = new ObjectSequence[3];
            game.bottomPositions = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Raisin i and its bottom spot share x = -1.5 + 1.5i, which gives -1.5, 0 and 1.5;
                // the two arrays are matched by index.
                game.raisins[i] = Seq("Raisin" + i, 2, null, -1.5f + 1.5f * i, -4, 0.6f, 0.6f);
                game.bottomPositions[i] = Obj("Bottom" + i, null, -1.5f + 1.5f * i, -2).transform;
            }
            game.splash = Obj("Splash", null, 0, 1.9f);
            game.splash.AddComponent<SpriteRenderer>();
            game.splash.SetActive(false);
        }
    }
}
