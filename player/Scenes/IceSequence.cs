/*
 * Builds the ice pattern scene: a camera, the game with lives, clips, a good effect and three
 * questions. Five pattern slots each stack an ice sequence, a form sequence and a palette at one
 * spot. Four clickable picks below each carry their own form sequence and palette.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Five forms and three colours set the state counts of every form sequence and every
        /// palette built here.
        /// </summary>
        const int IceForms = 5, IceColours = 3;

        /// <summary>Ice pieces show a pattern A B A; the child picks, from four pieces, the ones that go on.</summary>
        [Game]
        public static void IceSequence()
        {
            Camera();
            IceSequence game = Obj("Game").AddComponent<IceSequence>();
            game.lifeHUD = Lives();
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.toAsk = 3;
            int slots = 5;
            game.ice = new ObjectSequence[slots];
            game.forms = new ObjectSequence[slots];
            game.colors = new MultiDimensionalSpriteArray[slots];
            for (int i = 0; i < slots; i++)
            {
                // For slots 0 to 4, x = 2i - 4 gives -4, -2, 0, 2 and 4, all at y 2.
                float x = 2 * i - 4;
                game.ice[i] = Shown("Ice" + i, 2, null, x, 2);
                game.forms[i] = Shown("Form" + i, IceForms, null, x, 2);
                game.colors[i] = Palette("Colors" + i, null, x, 2);
            }
            game.iceToClicks = new GameObject[4];
            game.formsToClick = new ObjectSequence[4];
            game.colorsToClick = new MultiDimensionalSpriteArray[4];
            for (int i = 0; i < 4; i++)
            {
                // The picks sit at x = 2i - 3, which gives -3, -1, 1 and 3, at y -3, each with a
                // 1.5 by 1.5 collider.
                GameObject pick = Sprite("Pick" + i, null, 2 * i - 3, -3, 1.5f, 1.5f);
                game.iceToClicks[i] = pick;
                game.formsToClick[i] = Shown("Form", IceForms, pick);
                game.colorsToClick[i] = Palette("Colors", pick, 0, 0);
            }
        }

        /// <summary>One colour sequence for each form.</summary>
        static MultiDimensionalSpriteArray Palette(string name, GameObject parent, float x, float y)
        {
            GameObject go = Obj(name, parent, x, y);
            MultiDimensionalSpriteArray palette = go.AddComponent<MultiDimensionalSpriteArray>();
            palette.elements = new ObjectSequence[IceForms];
            // For "Colors0", form 2 is a child named Colors0_f2 with the states Colors0_f2_0 to
            // Colors0_f2_2.
            for (int f = 0; f < IceForms; f++) palette.elements[f] = Shown(name + "_f" + f, IceColours, go);
            return palette;
        }
    }
}
