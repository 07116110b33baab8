/*
 * Builds the ice cream scene for a WhackAnIcecream component. It creates three glasses, each with
 * a two-state cube above it, and a rope high above them whose end starts hidden. It adds a salt
 * shaker with three particle spawn points, a salt particle prefab, and the timing values.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The rope lowers over one of three glasses: tap that glass while the rope is down.</summary>
        [Game]
        public static void WhackAnIcecream()
        {
            Camera();
            WhackAnIcecream game = Obj("Game").AddComponent<WhackAnIcecream>();
            game.timeCalcSpeed = 0.2f;
            game.timeCalcSpeed2 = 0.01f;
            game.ropeWaitTime = 3;
            game.saltDescendYPos = 5;
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.helpingHand = Hand();
            game.glasses = new GameObject[3];
            game.cubes = new ObjectSequence[3];
            for (int i = 0; i < 3; i++)
            {
                // Glass i and cube i share x -4 + 4i (-4, 0, 4), so the same index links a glass
                // to the cube over it.
                game.glasses[i] = Sprite("Glass" + i, null, -4 + 4 * i, -3, 2, 2);
                game.cubes[i] = Seq("Cube" + i, 2, null, -4 + 4 * i, -2, 0.8f, 0.8f);
            }
            GameObject rope = Sprite("Rope", null, 0, 10, 0.2f, 4);
            game.rope = rope.transform;
            game.ropeEnd = Sprite("End", rope, 0, -2, 0.5f, 0.5f);
            // The rope end starts inactive while the rope itself stays shown at y 10.
            game.ropeEnd.SetActive(false);
            GameObject salt = Sprite("Salt", null, 1, 8, 0.6f, 1);
            game.salt = salt.transform;
            game.saltParticleSpawnPositions = new Transform[3];
            for (int i = 0; i < 3; i++)
                game.saltParticleSpawnPositions[i] = Obj("Spawn" + i, salt, -0.2f + 0.2f * i, -0.5f).transform;
            GameObject particle = Obj("SaltParticle");
            particle.AddComponent<SpriteRenderer>();
            game.saltParticlePrefab = Prefab(particle);
            game.toAsk = 2;
        }
    }
}
