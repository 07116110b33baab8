/*
 * Builds the matching game around one Main object and three options. Main and each option is an
 * ObjectSequence of the three objects, and every object is itself a sequence of big and small
 * forms. The options' forms get a color component, and each option sits on a background sequence
 * of red, blue and green states. The colors field holds one tint per background in that same
 * reddish, bluish, greenish order.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Click the option showing Main's object in Main's form.</summary>
        [Game]
        public static void MatchObjects(int lives = 3)
        {
            string[] objects = { "apple", "car", "cat" };
            MatchObjects game = Obj("Game").AddComponent<MatchObjects>();
            game.lifeHUD = Lives(lives);
            game.toAsk = 3;
            game.timeCalcSpeed = 0.05f;
            game.goodFX = Clip("good");
            game.badFX = Clip("bad");
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.mainObject = Things(Obj("Main", null, 0, 3), objects, false);
            game.otherObjects = new ObjectSequence[3];
            game.otherObjectBackgrounds = new ObjectSequence[3];
            for (int i = 0; i < 3; i++)
            {
                // Options stand 3 apart, so i = 0, 1 and 2 give x -3, 0 and 3; each background
                // shares the x of its option.
                float x = -3 + 3 * i;
                game.otherObjectBackgrounds[i] = States(Obj("Bg" + i, null, x, -2), false, "bgRed", "bgBlue", "bgGreen");
                game.otherObjects[i] = Things(Sprite("Opt" + i, null, x, -2, 2, 2), objects, true);
            }
            game.colors = new[] { new Color(1, 0.6f, 0.6f), new Color(0.6f, 0.6f, 1), new Color(0.6f, 1, 0.6f) };
        }

        /// <summary>A sequence of objects, each a sequence of forms; tinted forms carry a _2dxFX_Color.</summary>
        static ObjectSequence Things(GameObject go, string[] objects, bool tinted)
        {
            ObjectSequence sequence = go.AddComponent<ObjectSequence>();
            sequence.children = new GameObject[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                ObjectSequence forms = States(Obj(objects[i], go), false, "big", "small");
                // Only option forms are tinted; Main passes false, so its forms carry no
                // _2dxFX_Color.
                if (tinted) foreach (GameObject form in forms.children) form.AddComponent<_2dxFX_Color>();
                sequence.children[i] = forms.gameObject;
            }
            return sequence;
        }
    }
}
