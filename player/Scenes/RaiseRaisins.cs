using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Three raisins at the bottom of the glass: each tap lifts one a little, and it sinks back five
        /// times slower. All three at the water top win; one that sinks back to the bottom costs a life.
        /// </summary>
        [Game]
        public static void RaiseRaisins()
        {
            Camera();
            RaiseRaisins game = Add<RaiseRaisins>(Obj("Game"));
            game.lifeHUD = Lives();
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");

            game.raisins = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject raisin = Sprite("Raisin" + i, null, -2 + 2 * i, -3, 0.6f, 0.6f);
                raisin.AddComponent<RaisinController>().canBeClicked = true;
                raisin.AddComponent<Rigidbody2D>().isKinematic = true;
                game.raisins[i] = raisin;
            }
            game.yellowBar = Obj("YellowBar", null, -4, 4.5f).transform;
            game.yellowBar.gameObject.AddComponent<SpriteRenderer>();
            game.waterTop = Obj("WaterTop", null, 0, 1);
            BoxCollider2D top = game.waterTop.AddComponent<BoxCollider2D>();
            top.size = new Vector2(8, 0.4f);
            top.isTrigger = true;

            game.gameTime = 30;
            game.minIncreaseAmount = 0.5f;
            game.maxIncreaseAmount = 1;
            game.timeCalcSpeed = 0.3f;
        }
    }
}
