/*
 * Builds the salted-water scene. It adds a camera and the game with its tuning numbers, clips,
 * good effect and hand. Then come two hidden stirring arrows, the bottle, the glass and a hidden
 * water object with an animator, and the stick. Last are the egg and its starting spot, the spoon
 * with the salt on it, the salt box, a salt-piece prefab, the spoon's raised position and three
 * places for salt in the water.
 */
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Water, the egg sinks; three spoons of salt, a stir between the arrows; the egg floats.</summary>
        [Game]
        public static void EggInSaltedWater()
        {
            Camera();
            EggInSaltedWater game = Obj("Game").AddComponent<EggInSaltedWater>();
            // These numbers are copied straight onto the game's fields.
            game.timeCalcSpeed = 0.05f;
            game.eggSurfaceWaterPosition = 1;
            game.saltShakeYUp = 3;
            game.saltShakeYDown = 4.2f;
            game.spoonRotateZAngle = 115;
            game.waterFlowTime = 0.2f;
            game.eggBottomWaterPosition = -1;
            game.stickMoveToDissolve = 5;
            game.goodFX = Clip("good");
            game.waterFX = Clip("water");
            game.fallInWaterFX = Clip("fallInWater");
            game.stickFX = Clip("stick");
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.helpingHand = Hand();

            game.arrows = new[] { Sprite("ArrowL", null, -3, 3.6f), Sprite("ArrowR", null, 3, 3.6f) };
            // Both arrows start inactive.
            foreach (GameObject arrow in game.arrows) arrow.SetActive(false);
            game.bottle = Seq("Bottle", 2, null, -6, -2, 1, 2);
            game.glass = Sprite("Glass", null, 0, 0, 2, 3);
            game.glassAnimator = Add<Animator>(game.glass);
            // The object named Splash is what the game holds as its water. It starts inactive at y
            // 1, with a renderer and an animator.
            game.water = Obj("Splash", null, 0, 1);
            Add<SpriteRenderer>(game.water);
            game.water.SetActive(false);
            game.waterAnimator = Add<Animator>(game.water);
            game.stick = Sprite("Stick", null, 3, -4, 0.3f, 2);

            game.egg = Sprite("Egg", null, 4, -3, 0.6f, 0.8f);
            game.eggRenderer = game.egg.GetComponent<SpriteRenderer>();
            // EggSpot sits where the egg starts, (4, -3), and gets a BoxCollider2D but no
            // renderer, so it has a collider yet shows nothing.
            game.eggInitialPosition = Obj("EggSpot", null, 4, -3);
            Add<BoxCollider2D>(game.eggInitialPosition);

            game.spoon = Sprite("Spoon", null, -4, -3);
            game.spoonRenderer = game.spoon.GetComponent<SpriteRenderer>();
            // The salt is a child of the spoon, so it moves with the spoon at a local offset of
            // (0.3, 0.2).
            game.salt = Obj("Salt", game.spoon, 0.3f, 0.2f);
            Add<SpriteRenderer>(game.salt);
            game.saltBox = Sprite("SaltBox", null, -5, -4);
            GameObject saltPiece = Obj("SaltPiece");
            Add<SpriteRenderer>(saltPiece);
            game.saltPrefab = Prefab(saltPiece);
            game.spoonFirstMovePosition = Obj("SpoonUp", null, -4, 5).transform;
            // There are three salt spots, and the middle one lies a little lower, at y -1.6
            // against -1.5.
            game.saltInWaterPositions = new[]
            {
                Obj("SaltPlace0", null, -0.4f, -1.5f).transform,
                Obj("SaltPlace1", null, 0, -1.6f).transform,
                Obj("SaltPlace2", null, 0.4f, -1.5f).transform,
            };
        }
    }
}
