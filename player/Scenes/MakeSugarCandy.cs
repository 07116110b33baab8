/*
 * Assembles the candy floss scene for a MakeSugarCandy component: the sugar and strawberry boxes,
 * the hidden machine, the stick holder, the hidden shaken stick and one hidden result slot per
 * candy. It also sets the sounds and tuning numbers. The sticks, slots and slot renderers share
 * one length and one index, so index i ties a holder stick to its result slot.
 */
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Candy floss: sugar box, machine, strawberry box, machine, stick holder, then shake the
        /// stick left and right over the machine; once per candy slot.
        /// </summary>
        [Game]
        public static void MakeSugarCandy()
        {
            // Changing candies resizes sticks, finalSugarCandies and finalSugarCandiesRenderers
            // together, because the loop below fills all three with the same i.
            int candies = 2;
            Camera();
            MakeSugarCandy game = Add<MakeSugarCandy>(Obj("Game"));
            game.stickMoveToMakeSugar = 2;
            game.timeCalcSpeed = 0.05f;
            game.sugarShakeYUp = -4.5f;
            game.sugarShakeYDown = -2.5f;
            game.candyGrowSpeed = 0.5f;
            game.goodFX = Clip("good");
            game.machineFX = Clip("machine", 1);
            game.clickFX = Clip("click");
            game.goodEffectPrefab = Effect("GoodEffect");
            game.helpingHand = Hand();

            game.arrows = new[] { Sprite("ArrowL", null, -4, -3), Sprite("ArrowR", null, 4, -3) };
            foreach (GameObject arrow in game.arrows) arrow.SetActive(false);
            game.sugarBox = Sprite("SugarBox", null, -6, -3);
            game.sugarEffect = Obj("SugarEffect", null, 0, -2);
            game.sugarEffect.SetActive(false);
            game.strawberryBox = Sprite("StrawberryBox", null, 6, -3);
            game.straberryParticlePosition = Obj("StrawberryParticles", null, 0, -1.5f).transform;
            game.stickHolder = Sprite("StickHolder", null, 5, -4.5f);
            game.sticks = new GameObject[candies];
            game.finalSugarCandies = new GameObject[candies];
            game.finalSugarCandiesRenderers = new SpriteRenderer[candies];
            for (int i = 0; i < candies; i++)
            {
                game.sticks[i] = Obj("Stick" + i, game.stickHolder, i * 0.3f, 0);
                // Slots end at x 6 and stand 2 apart, so extra candies extend the row leftward:
                // with candies = 2, i = 0 gives 6 - 2 * 1 = 4 and i = 1 gives 6 - 0 = 6.
                game.finalSugarCandies[i] = Sprite("Slot" + i, null, 6 - 2 * (candies - 1 - i), 2);
                game.finalSugarCandiesRenderers[i] = game.finalSugarCandies[i].GetComponent<SpriteRenderer>();
                // Only the renderer is turned off, so the slot's GameObject stays active while it
                // is invisible.
                game.finalSugarCandiesRenderers[i].enabled = false;
            }
            game.sugarMachine = Sprite("Machine", null, 0, -4, 3, 1);
            game.sugarMachineRenderer = game.sugarMachine.GetComponent<SpriteRenderer>();
            game.sugarMachineRenderer.enabled = false;
            game.sugarMachineAnimator = Add<Animator>(game.sugarMachine);
            game.strwberryParticlePrefab = Prefab(Obj("StrawberryParticle"));

            game.mainStick = Obj("MainStick", null, 5, -4.5f);
            // The main stick starts turned 180 degrees about z and inactive, at the same spot as
            // the stick holder.
            game.mainStick.transform.eulerAngles = new Vector3(0, 0, 180);
            game.mainStick.SetActive(false);
            game.mainStickTransform = game.mainStick.transform;
            game.mainStickSugarTransform = Obj("Floss", game.mainStick, 0, 0.5f).transform;
            // Scale zero makes the floss child invisible even once the stick is shown, until its
            // scale is raised.
            game.mainStickSugarTransform.localScale = Vector3.zero;
            game.boxFlyPosition = Obj("BoxFlyPosition", null, 0, -1).transform;
        }
    }
}
