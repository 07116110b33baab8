/*
 * Sets up the water and oil scene for a MixWaterAndOil component. It supplies two-state water and
 * oil bottles, the glass with an Animator, and the ink with a nozzle point and a drop prefab. It
 * also adds the pill, two hidden effects and the heights of the oil surface, water surface and
 * water bottom.
 */
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Water bottle, glass, ink, glass, oil bottle, glass, pill, glass: the pill sinks through the oil.</summary>
        [Game]
        public static void MixWaterAndOil()
        {
            Camera();
            MixWaterAndOil game = Obj("Game").AddComponent<MixWaterAndOil>();
            game.timeCalcSpeed = 0.05f;
            game.inkRotateZAngle = 115;
            game.outOfScreenPositionY = 9.2f;
            game.inkUpPositionY = 8.15f;
            // The heights stack downward: oil surface at y 1.5 above the water surface at y 1,
            // with the water bottom at y -1.
            game.oilSurfaceYPos = 1.5f;
            game.waterSurfaceYPos = 1;
            game.waterBottomPosition = -1;
            game.goodFX = Clip("good");
            game.pourWaterFX = Clip("pourWater");
            game.fallInWaterFX = Clip("fallInWater");
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.helpingHand = Hand();

            game.waterBottle = Seq("WaterBottle", 2, null, -6, -2, 1, 2);
            game.oilBottle = Seq("OilBottle", 2, null, 3, -2, 1, 2);
            game.glass = Sprite("Glass", null, 0, 0, 2, 3);
            game.glassAnimator = Add<Animator>(game.glass);
            game.secondaryGlass = Obj("Glass2");
            // Glass2 gets only a SpriteRenderer and starts inactive; no sprite is assigned to it
            // here.
            Add<SpriteRenderer>(game.secondaryGlass);
            game.secondaryGlass.SetActive(false);
            game.glassPosition = Obj("GlassPosition").transform;

            game.ink = Sprite("Ink", null, -3, -2);
            game.inkParticlePosition = Obj("Nozzle", game.ink, 0.5f, 0.5f).transform;
            // The ink drop prefab is made from a bare object with a SpriteRenderer, with no
            // collider.
            GameObject drop = Obj("InkDrop");
            Add<SpriteRenderer>(drop);
            game.inkParticlePrefab = Prefab(drop);
            game.pill = Sprite("Pill", null, 6, -2, 0.5f, 0.5f);
            game.pillRenderer = game.pill.GetComponent<SpriteRenderer>();

            game.smokeEffect = Obj("Smoke", null, 0, 1.5f);
            game.smokeEffect.SetActive(false);
            game.bubbleEffect = Obj("Bubbles", null, 0, 0);
            game.bubbleEffect.SetActive(false);
        }
    }
}
