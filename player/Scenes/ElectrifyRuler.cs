/*
 * Builds the ruler scene. It adds a camera, the game with its clips and hand, and the clickable
 * ruler with its raised spot. Then come a progress bar, two hidden arrows, the area above the
 * papers, two papers and a four-state scientist head, and last the game's starting flags and
 * counts.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Click the ruler, rub it across the two arrows, then click above the papers; twice.</summary>
        [Game]
        public static void ElectrifyRuler()
        {
            Camera();
            ElectrifyRuler game = Obj("Game").AddComponent<ElectrifyRuler>();
            game.goodFX = Clip("good");
            game.brushFX = Clip("brush");
            game.clickFX = Clip("click");
            game.helpingHand = Hand();
            game.ruler = Sprite("Ruler", null, 0, 0, 3, 0.5f);
            game.rulerElectrifiedPosition = Obj("RulerSpot", null, 0, 1).transform;
            GameObject bar = Sprite("Bar", null, -5, -4, 2, 0.3f);
            // The bar starts with an x scale of 0, so it has no width until something scales it.
            bar.transform.localScale = new Vector3(0, 1, 1);
            game.progressBarTransform = bar.transform;
            game.arrows = new[] { Sprite("ArrowL", null, -4, 3.5f), Sprite("ArrowR", null, 4, 3.5f) };
            // Both arrows start inactive.
            foreach (GameObject arrow in game.arrows) arrow.SetActive(false);
            game.afterElectrifyToClick = Sprite("AbovePapers", null, 0, 1.5f, 4, 1);
            // The two papers sit side by side at x -1 and 1, under the click area at y 1.5.
            game.papers = new[] { Sprite("Paper0", null, -1, -2, 0.8f, 0.5f).transform, Sprite("Paper1", null, 1, -2, 0.8f, 0.5f).transform };
            game.scientistHead = Seq("Head", 4, null, 5, -2, 2, 2);
            game.canRulerClick = true;
            game.paperAveregeSpeed = 1;
            game.toAsk = 2;
            game.rulerMoveToElectrify = 2;
        }
    }
}
