/*
 * Builds the lamp puzzle: the game with its lives, clips and set spacing. Under AllSets come two
 * stacked sets of clickable pieces, each piece with partA and partB states. Then come up and down
 * arrows, invisible lamp slots named after the parts, the lamp grid, a hidden full lamp and a
 * hidden end effect.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Select a lamp piece, then the empty lamp slot of the same name.</summary>
        [Game]
        public static void LampPuzzle(int lives = 3)
        {
            string[] parts = { "partA", "partB" };
            LampPuzzle game = Obj("Game").AddComponent<LampPuzzle>();
            game.lifeHUD = Lives(lives);
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            // yStep matches the 8.02 spacing used for the sets below, so set s sits at y -8.02 s.
            game.yStep = 8.02f;
            GameObject allSets = Obj("AllSets");
            // Set 0 holds three pieces and set 1 holds two; the pieces sit at x = -6 + 2i.
            int[] pieces = { 3, 2 };
            for (int s = 0; s < pieces.Length; s++)
            {
                GameObject set = Obj("Set" + s, allSets, 0, -8.02f * s);
                // States with clickable true gives every part state its own collider.
                for (int i = 0; i < pieces[s]; i++) States(Obj("Piece" + i, set, -6 + 2 * i, 0), true, parts);
            }
            game.allSets = allSets.transform;
            game.currentPosition = 0;
            game.upArrow = Sprite("Up", null, -4, 3);
            game.downArrow = Sprite("Down", null, -4, -3);
            game.lampPieceParent = Obj("Lamp", null, 3, 0);
            for (int i = 0; i < parts.Length; i++)
                Sprite(parts[i], game.lampPieceParent, 0, 1 - 2 * i, 2, 2).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            game.lampGrid = Obj("LampGrid", null, 3, 0);
            game.lampFull = Obj("LampFull", null, 3, 0);
            game.lampFull.SetActive(false);
            GameObject effect = Obj("LampEffect", null, 3, 0);
            effect.AddComponent<ParticleSystem>().duration = 0.5f;
            game.goodEndEffect = effect.AddComponent<ParticleSystemCleaner>();
            // This effect stays in the scene, inactive, rather than going through Prefab as
            // Effect's objects do.
            effect.SetActive(false);
        }
    }
}
