/*
 * Builds the flower-colouring scene. It adds a camera, then the ColorizeFlowerWater component with
 * its tuning numbers, silent clips, good effect and hand. Then come the bottle, glass and perfume
 * with its nozzle and drop prefab, the loose flower, the flower that stands in the glass, and a
 * clock.
 */
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Bottle, glass, flower, glass, perfume, glass: the flower in the glass colours.</summary>
        [Game]
        public static void ColorizeFlowerWater()
        {
            Camera();
            ColorizeFlowerWater game = Obj("Game").AddComponent<ColorizeFlowerWater>();
            game.timeCalcSpeed = 0.05f;
            game.perfumeRotateZAngle = -75;
            game.waterSurfaceYPos = 1;
            game.minuteRotateSpeed = 0.0166f;
            game.hourRotateSpeed = 0.2f;
            game.goodFX = Clip("good");
            game.pourWaterFX = Clip("pourWater");
            game.fallInWaterFX = Clip("fallInWater");
            game.clockFX = Clip("clock", 1);
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.helpingHand = Hand();

            // The bottle gets two states, Bottle_0 and Bottle_1, and a 1 by 2 collider at (-5,
            // -2).
            game.bottle = Seq("Bottle", 2, null, -5, -2, 1, 2);
            game.glass = Sprite("Glass", null, 0, 0, 2, 3);
            game.glassAnimator = Add<Animator>(game.glass);
            game.glassPosition = Obj("GlassPosition").transform;
            game.perfume = Sprite("Perfume", null, 6, -3);
            // The nozzle is a child of the perfume, so it keeps its (-0.5, 0.5) offset wherever
            // the perfume moves.
            game.perfumeParticlePosition = Obj("Nozzle", game.perfume, -0.5f, 0.5f).transform;
            GameObject drop = Obj("Drop");
            Add<SpriteRenderer>(drop);
            game.perfumeParticlePrefab = Prefab(drop);

            game.flower = Sprite("Flower", null, 3, -2, 1, 2);
            game.flowerTulpineRenderer = Add<SpriteRenderer>(Obj("Stem", game.flower));
            game.flowerTopRenderer = Add<SpriteRenderer>(Obj("Head", game.flower, 0, 1));
            game.flowerInGlass = Obj("FlowerInGlass", null, 0, 0.5f);
            game.tulpinaInGlassAnimator = Add<Animator>(Obj("Stem", game.flowerInGlass));
            game.flowerInGlassAnimator = Add<Animator>(Obj("Head", game.flowerInGlass, 0, 1));
            // The in-glass flower, whose stem and head carry animators, starts inactive.
            game.flowerInGlass.SetActive(false);

            GameObject clock = Obj("Clock", null, 5, 3);
            // Both hands are renderer-less children at the clock's origin, so any rotation turns
            // them about the clock's centre.
            game.clockHour = Obj("Hour", clock).transform;
            game.clockMinute = Obj("Minute", clock).transform;
        }
    }
}
