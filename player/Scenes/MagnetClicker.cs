/*
 * Builds the magnet game's scene by creating one Game object with a MagnetClicker and filling its
 * fields with clips, sprites, positions and tuning numbers. The item is an ObjectSequence whose
 * four children are the possible kinds. Above the belt sit the magnet, its two hidden force
 * sprites and a pull point. The collector on the right and two pairs of belt pieces complete the
 * scene.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// One item a round rides the belt from the left to the collector on the right. A click on the
        /// magnet above the belt pulls a metal item up; waste is left to the collector.
        /// </summary>
        [Game]
        public static void MagnetClicker()
        {
            Camera();
            MagnetClicker game = Add<MagnetClicker>(Obj("Game"));
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.electricFX = Clip("electric");
            game.machineFX = Clip("machine");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.lifeHUD = Lives();

            GameObject item = Obj("Item", null, -8, -2);
            // The metal_ and gunoi_ prefixes stay as they stand; the array order is the order of
            // the item's children, so kinds[i] names children[i].
            string[] kinds = { "metal_can", "gunoi_peel", "metal_key", "gunoi_bottle" };
            game.objectForMagnet = item.AddComponent<ObjectSequence>();
            game.objectForMagnet.children = new GameObject[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                game.objectForMagnet.children[i] = Sprite(kinds[i], item);
                // Each kind gets a kinematic Rigidbody2D, so gravity and forces do not move it and
                // its position is set only by code.
                game.objectForMagnet.children[i].AddComponent<Rigidbody2D>().isKinematic = true;
            }
            game.objectMoveSpeed = 4;

            game.magnet = Sprite("Magnet", null, 0, 3, 2, 2);
            game.magnet.GetComponent<BoxCollider2D>().isTrigger = true;
            game.magnetForces = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // The two force sprites sit under the magnet at x -0.5 and 0.5 (i = 0 gives -0.5 +
                // 0, i = 1 gives -0.5 + 1) and start inactive.
                game.magnetForces[i] = Obj("Force" + i, game.magnet, -0.5f + i, -1);
                game.magnetForces[i].AddComponent<SpriteRenderer>();
                game.magnetForces[i].SetActive(false);
            }
            game.magnetPos = Obj("MagnetPos", game.magnet, 0, -0.5f).transform;
            game.magnetOutOfScreenY = 8;

            game.trashCollector = Obj("Collector", null, 8, 1).transform;
            game.trashCollector.gameObject.AddComponent<SpriteRenderer>();
            game.trashCollectorToMoveYPos = -1;
            game.trashMachineOutOfScreenY = -6;

            game.movingBands = new Transform[2];
            game.movingBands2 = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                // Each belt row is two copies 19.15 apart, copy 0 at x 0 and copy 1 at x -19.15;
                // the back row is at y -2.6 and the front row at y -3.
                game.movingBands[i] = Obj("Belt" + i, null, -19.15f * i, -2.6f).transform;
                game.movingBands[i].gameObject.AddComponent<SpriteRenderer>();
                game.movingBands2[i] = Obj("BeltFront" + i, null, -19.15f * i, -3).transform;
                game.movingBands2[i].gameObject.AddComponent<SpriteRenderer>();
            }

            game.toAsk = 4;
            game.timeCalcSpeed = 0.1f;
            game.magnetAnimateSpeed = 0.2f;
            game.leftClickLimit = -5;
            game.rightClickLimit = 5;
        }
    }
}
