/*
 * Builds the juice scene for a PrepareJuice component: three syrups, three fruits and three straws
 * to pick, and a glass whose fruit and straw layers start hidden. It adds the dry ice, a replay
 * button, a syrup drop prefab, and the steam and smoke effects. The spoken clips and the names of
 * the pickable children come from the same three name arrays, so one index refers to the same
 * flavour, fruit or straw in both.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Four drinks made by spoken order: syrup, then fruit (from round 2), straw (from round 3)
        /// and the dry ice, each picked and then put in the glass. Replay repeats the order.
        /// </summary>
        [Game]
        public static void PrepareJuice()
        {
            string[] flavours = { "cherry", "lemon", "mint" }, fruits = { "orange", "kiwi", "berry" };
            string[] straws = { "StrawRed", "StrawBlue", "StrawGreen" };
            Camera();
            PrepareJuice game = Add<PrepareJuice>(Obj("Game"));
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            game.fallInWaterFX = Clip("splash");
            game.speechSirupFX = new AudioClip[3];
            game.speechFruitFX = new AudioClip[3];
            game.speechStrawFX = new AudioClip[3];
            // Index i of each speech array follows index i of flavours, fruits and straws; with i
            // = 1 the clips are say_lemon, say_kiwi and say_StrawBlue.
            for (int i = 0; i < 3; i++)
            {
                game.speechSirupFX[i] = Clip("say_" + flavours[i], 1);
                game.speechFruitFX[i] = Clip("say_" + fruits[i], 1);
                game.speechStrawFX[i] = Clip("say_" + straws[i], 1);
            }
            game.goodEffectPrefab = Effect("GoodEffect");
            game.timeCalcSpeed = 0.05f;
            game.helpingHand = Hand();
            game.reListenButton = Sprite("Replay", null, -7, 4);

            game.glass = Seq("Glass", 4, null, 0, 0, 2, 3);
            game.glassFruit = Seq("GlassFruit", 3, null, 0.5f, 1.2f);
            game.glassStraw = Seq("GlassStraw", 3, null, -0.3f, 1.5f);
            // The glass's fruit and straw layers get their colliders disabled, so they receive no
            // mouse input, and start inactive.
            foreach (ObjectSequence inGlass in new[] { game.glassFruit, game.glassStraw })
            {
                inGlass.GetComponent<BoxCollider2D>().enabled = false;
                inGlass.gameObject.SetActive(false);
            }

            game.sirups = new ObjectSequence[3];
            game.sirupParticlePositions = new Transform[3];
            game.fruits = new ObjectSequence[3];
            game.straws = new GameObject[3];
            game.strawPositions = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                game.sirups[i] = Seq("Sirup" + i, 3, null, -5 + i, -3);
                game.sirupParticlePositions[i] = Obj("Spout", game.sirups[i].gameObject, 0, 0.6f).transform;
                // Fruits stand 1.5 apart from x -5 (-5, -3.5, -2) along the top, while syrups
                // stand 1 apart (-5, -4, -3) along the bottom.
                game.fruits[i] = Seq("Fruit" + i, 3, null, -5 + 1.5f * i, 3);
                // Child k of every syrup is renamed flavours[k] and child k of every fruit
                // fruits[k], so a picked child's name matches the speech clip of the same index.
                for (int k = 0; k < 3; k++)
                {
                    game.sirups[i].children[k].name = flavours[k];
                    game.fruits[i].children[k].name = fruits[k];
                }
                game.straws[i] = Sprite(straws[i], null, 4 + i, 3, 0.5f, 2);
                game.strawPositions[i] = game.straws[i].transform;
            }

            game.carbonIce = Sprite("Ice", null, 6, -3);
            game.carbonIceRenderer = game.carbonIce.GetComponent<SpriteRenderer>();
            // The drop's collider is disabled before it becomes the syrup particle prefab, so
            // copies of it take no mouse input.
            ObjectSequence drop = Seq("SirupDrop", 3, null, 0, 0, 0.2f, 0.2f);
            drop.GetComponent<BoxCollider2D>().enabled = false;
            game.sirupParticlePrefab = Prefab(drop.gameObject);
            game.sirupRotateZAngle = -75;
            game.waterSurfaceYPos = 1;
            game.waterBottomPosition = -1;

            game.steamEffect = Obj("Steam", null, 0, 2);
            game.steamEffect.SetActive(false);
            game.smokeEffect = Obj("Smoke", null, 0, 2);
            game.smokeEffect.SetActive(false);
            game.smokeEffectChilds = new GameObject[4];
            game.smokeEffectChildRenderers = new SpriteRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                // Four clouds spread evenly under Smoke: 2f * i / 3 gives 0, 0.67, 1.33 and 2, so
                // the offsets are -1, -0.33, 0.33 and 1; the 2f keeps the division from truncating
                // to whole numbers.
                game.smokeEffectChilds[i] = Obj("Cloud" + i, game.smokeEffect, -1 + 2f * i / 3, 0.5f);
                game.smokeEffectChildRenderers[i] = Add<SpriteRenderer>(game.smokeEffectChilds[i]);
            }
        }
    }
}
