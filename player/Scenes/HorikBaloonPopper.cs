/*
 * Builds the balloon scene. One row of three balloons, each with a hidden symbol sequence inside,
 * becomes the row prefab. Horik is a three-state sprite with a muzzle child, and there is a bullet
 * prefab. The popper gets the lives, clips, a pop effect and the speeds and positions the game
 * reads.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Rows of three balloons drift right; Horik shoots the odd one of the front row.</summary>
        [Game]
        public static void HorikBaloonPopper()
        {
            Camera();
            GameObject rowRoot = Obj("BaloonRow");
            BaloonRow row = rowRoot.AddComponent<BaloonRow>();
            row.baloons = new ObjectSequence[3];
            row.symbols = new ObjectSequence[3];
            for (int i = 0; i < 3; i++)
            {
                // The balloons are children of the row root at y 2, 0 and -2, each with seven
                // clickable states.
                row.baloons[i] = Seq("Baloon" + i, 7, rowRoot, 0, 2 - 2 * i, 1.2f, 1.6f);
                // Each balloon's symbol sequence has fifteen states and sits at the balloon's
                // origin, so it moves with the balloon.
                row.symbols[i] = Shown("Symbol", 15, row.baloons[i].gameObject);
            }
            // The whole row root, with its balloons, goes through Prefab only after it is fully
            // built; its BaloonRow component is then given to the popper as the row prefab.
            Prefab(rowRoot);

            ObjectSequence horik = Shown("Horik", 3, null, -8, 0);
            // The muzzle is a child of Horik, 0.5 to his right, and is used as the projectile
            // spawn.
            GameObject muzzle = Obj("Muzzle", horik.gameObject, 0.5f, 0);
            GameObject bullet = Obj("Bullet");
            bullet.AddComponent<SpriteRenderer>();

            HorikBaloonPopper game = Obj("Popper").AddComponent<HorikBaloonPopper>();
            game.lifeHUD = Lives();
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.popFX = Clip("pop");
            game.fireFX = Clip("fire");
            game.baloonRowPrefab = row;
            game.projectileReferenceSpeed = 0.5f;
            game.projectilePrefab = Prefab(bullet);
            game.popEffectPrefab = Effect("Pop").gameObject;
            game.rowsPerLevel = 2;
            game.currentLevel = 0;
            game.baloonRowStartX = -6;
            game.qInterval = 2;
            game.baloonSpeed = 10;
            game.stopBallonsXPos = 2;
            game.horik = horik;
            game.projectileSpawn = muzzle.transform;
        }
    }
}
