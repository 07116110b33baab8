using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The glass burns the paper under it, a stage every two seconds of light; bugs walk across the
        /// light on the paper. Clicking the glass turns it aside (light off) and back.
        /// </summary>
        [Game]
        public static void BurnTheNewspaper()
        {
            Camera();
            BurnTheNewspaper game = Add<BurnTheNewspaper>(Obj("Burn"));
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            game.poofEffectPrefab = Effect("Poof");
            game.helpingHand = Hand();

            game.burnHole = Seq("BurnHole", 4, null, 0, -3, 3, 2);
            game.magnifyingGlass = Sprite("Glass", null, 0, 1, 2, 2);
            game.upperSunlight = Obj("UpperSunlight", null, 0, -0.5f);
            game.upperSunlight.AddComponent<SpriteRenderer>();
            game.smoke = Obj("Smoke", null, 0, -2.5f);
            game.smoke.AddComponent<SpriteRenderer>();
            game.sunlight = Obj("Sunlight", null, 0, -3);
            BoxCollider2D light = game.sunlight.AddComponent<BoxCollider2D>();
            light.size = new Vector2(1, 2);
            light.isTrigger = true;

            game.bug = Seq("Bug", 3, null, -6, -3);
            game.bugObject = game.bug.gameObject;
            game.bugTransform = game.bug.transform;
            game.bugObject.AddComponent<Rigidbody2D>().isKinematic = true;
            game.leftXBugPos = -6;
            game.rightXBugPos = 6;
            game.bugMoveSpeed = 4;

            game.zDegreeValue = -30;
            game.magnifyingGlassRotateSpeed = 0.2f;
            game.burnChangeInterval = 2;
        }
    }
}
