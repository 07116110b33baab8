/*
 * Runs a pattern-completion round: slots 0–2 of ice, forms and colors show an A-B-A pattern, and
 * the player fills slot 3 onward by clicking, among iceToClicks, the piece whose form and color
 * match forms[currentGoodIce]. A correct click tweens that piece into the current slot and starts
 * MoveDone, which fills the slot, flips currentGoodIce between 1 and 0 and deals new choices
 * through SetupLowerIce. A wrong click costs a life. canClick blocks input while pieces move. A
 * new question comes from putQ once every slot is filled, until toAsk questions end the game with
 * die(1).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Visual;

using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;

public class IceSequence : MainGameScript {

    public LifeHUD lifeHUD;

	public float moveDownSpeed = 0.5f;

	public AudioClip goodFX;
    public AudioClip badFX;
    public ParticleSystemCleaner goodEffectPrefab;
	/// <summary>
	/// Indexed by slot; forms and colors use the same slot indices, and colors[s].elements is
	/// indexed by form.
	/// </summary>
	public ObjectSequence[] ice;
	public ObjectSequence[] forms;
	public MultiDimensionalSpriteArray[] colors;

	/// <summary>
	/// The clickable pieces; formsToClick and colorsToClick are indexed in the same order.
	/// </summary>
	public GameObject[] iceToClicks;
	public ObjectSequence[] formsToClick;
	public MultiDimensionalSpriteArray[] colorsToClick;

	public bool canClick = false;

	public int toAsk = 5;

	private Randomizer rndForm;
	private Randomizer rndColor;
	private Randomizer rndForm2;

	/// <summary>
	/// Forms used in the previous question, so the next question avoids repeating them in the same
	/// role.
	/// </summary>
	private int lastFirstFormIndex = -1;
	private int lastSecondtFormIndex = -1;

	private int currentGoodIce;

	private int currentShadowIndex = 0;

	private int asked = 0;

	/// <summary>
	/// Pieces already clicked wrongly for the current slot; clicking one again is ignored, so it
	/// costs no second life.
	/// </summary>
	private List<GameObject> alreadyClicked;

	private Vector3[] iceToClickInitialPositions;
	private Quaternion[] iceToClickInitialRotations;

	private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;


	// Use this for initialization
	void Start () {
		
		SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");

        foreach (var iceTC in iceToClicks) {
			MouseEventSystem mouseEvnt = iceTC.GetOrAddComponent<MouseEventSystem> ();
			mouseEvnt.MouseEvent += FormClicked;
		}

		rndForm = new Randomizer (forms[0].children, false);
		rndColor = new Randomizer (colors[0].elements[0].children, false);
		// Covers a range ending at children.Length-3, narrower than rndForm. It is used while
		// asked is below 5.
		rndForm2 = new Randomizer (0, forms[0].children.Length-3, false);

		// Pieces are moved away on each correct click, so their start poses are stored here and
		// put back before each slot.
		iceToClickInitialPositions = new Vector3[iceToClicks.Length];
		iceToClickInitialRotations = new Quaternion[iceToClicks.Length];
		for (int i = 0; i < iceToClicks.Length; i++) {
			iceToClickInitialPositions [i] = iceToClicks [i].transform.position;
			iceToClickInitialRotations [i] = iceToClicks [i].transform.rotation;
		}
		putQ ();
	}

	private void FormClicked(GameObject target,  MouseEventType type){
		// MouseUp only, and only while input is open, so clicks during the tweens do nothing.
		if (type == MouseEventType.MouseUp && canClick && !alreadyClicked.Contains(target))
		{
			var obsForm = forms [currentGoodIce].CurrentChildIndex;
			var obsColor = colors [currentGoodIce].elements [(int)obsForm].CurrentChildIndex;
			var tIndex = Array.IndexOf (iceToClicks, target);
			var obsForm2 = formsToClick [tIndex].CurrentChildIndex;
			var obsColor2 = colorsToClick [tIndex].elements [(int)obsForm2].CurrentChildIndex;
			// A match needs both the same form child and the same color child within that form.
			if (obsForm2 == obsForm && obsColor2 == obsColor) {
				canClick = false;
				UnityEngine.Debug.Log ("GOOD CLICK");
                sManager.Play(goodFXClip);
                // Cleared here so that every piece can be clicked again for the next slot.
                alreadyClicked = new List<GameObject> ();
				// Gives the slot the matched form and color; MoveDone makes it visible once the
				// tween ends.
				forms [currentShadowIndex].setCurrentChildIndex((int)obsForm);
				colors [currentShadowIndex].elements [(int)obsForm].setCurrentChildIndex((int)obsColor);

				Instantiate (goodEffectPrefab, target.transform.position, Quaternion.identity);

				for (int i = 0; i < iceToClicks.Length; i++) {
					if (i == tIndex) {
						iceToClicks [i].transform.DORotate (Vector3.zero, moveDownSpeed, RotateMode.Fast).SetEase (Ease.Linear);
						iceToClicks [i].transform.DOMove (ice[currentShadowIndex].transform.position, moveDownSpeed).SetEase (Ease.Linear);
					} else {
						// Every other piece drops to y = -8.5 over the same duration.
						iceToClicks [i].transform.DOMoveY (-8.5f, moveDownSpeed).SetEase (Ease.Linear);
					}

				
				}
				StartCoroutine (MoveDone (moveDownSpeed));

			} else {
                UnityEngine.Debug.Log ("BAD CLICK");

                sManager.Play(badFXClip);
                alreadyClicked.Add (target);
                // The game ends when decreaseLifes returns 0.
                if (lifeHUD.decreaseLifes() == 0)
                {
                    UnityEngine.Debug.Log("END GAME BAD");
                    canClick = false;
                    // Stops any running tweens before the game ends.
                    DOTween.KillAll();
                    die(0);
                }

			}
		}
	}

	IEnumerator MoveDone(float waitTime){
		yield return new WaitForSeconds (waitTime);
		// Shows child 1 of the slot that was just filled.
		ice [currentShadowIndex].setCurrentChildIndex (1);
		forms [currentShadowIndex].gameObject.SetActive(true);
		currentShadowIndex++;
		// Past the last slot, either end the game or pause 3 seconds and start a new question.
		if (currentShadowIndex >= forms.Length) {
			if (asked >= toAsk) {
                UnityEngine.Debug.Log("END GAME GOOD");
				die (1);
			} else {
				Instantiate (goodEffectPrefab, Vector3.zero, Quaternion.identity);
                sManager.Play(goodFXClip);
				yield return new WaitForSeconds (3.0f);
				for (int i = 0; i < iceToClicks.Length; i++) {
					iceToClicks [i].transform.rotation = iceToClickInitialRotations [i];
					iceToClicks [i].transform.position = iceToClickInitialPositions [i];
				}
				putQ ();
			}
		} else {
			for (int i = 0; i < iceToClicks.Length; i++) {
				iceToClicks [i].transform.rotation = iceToClickInitialRotations [i];
				iceToClicks [i].transform.position = iceToClickInitialPositions [i];
			}
			// The next slot shows child 0 and is reactivated, because putQ hides the slots after
			// 3.
			ice [currentShadowIndex].setCurrentChildIndex (0);
			if (!ice [currentShadowIndex].gameObject.activeSelf) {
				ice [currentShadowIndex].gameObject.SetActive (true);
			}
			// Flips the target between slot 1 and slot 0, which continues the A-B-A pattern as B,
			// A, B...
			currentGoodIce = currentGoodIce == 0 ? 1 : 0;

  			SetupLowerIce ();
			canClick = true;

		}
	}

	private void putQ(){
		// Counted first, so question n has asked == n. Questions 1–4 use rndForm2, and color
		// differences start at question 3.
		asked++;

		currentGoodIce = 1;
		currentShadowIndex = 3;
		alreadyClicked = new List<GameObject> ();

		// Slot 3 is the first empty slot; its form is hidden and every slot after it is
		// deactivated.
		ice [currentShadowIndex].setCurrentChildIndex (0);
		if (forms [currentShadowIndex].gameObject.activeSelf) {
			forms [currentShadowIndex].gameObject.SetActive (false);
		}
		for (int i = currentShadowIndex + 1; i < ice.Length; i++) {
			if (ice [i].gameObject.activeSelf) {
				ice [i].gameObject.SetActive (false);
			}
			if (forms [i].gameObject.activeSelf) {
				forms [i].gameObject.SetActive (false);
			}		
		}

		Randomizer r = asked < 5 ? rndForm2 : rndForm;
		r.randomRule.Reset ();
		int formR1;
		do {
			// Resets the rule when it runs out of numbers, so the loop can always draw again.
			if (!r.randomRule.hasNumbersLeft ()) {
				r.randomRule.Reset ();
			}
			formR1 = r.getRandom();
		} while (formR1 == lastFirstFormIndex);
		lastFirstFormIndex = formR1;

		int formR2;
		do {
			if (!r.randomRule.hasNumbersLeft ()) {
				r.randomRule.Reset ();
			}
			formR2 = r.getRandom();
		} while (formR2 == formR1 || formR2 == lastSecondtFormIndex);
		lastSecondtFormIndex = formR2;
		forms [0].setCurrentChildIndex (formR1);
		forms [1].setCurrentChildIndex (formR2);
		forms [2].setCurrentChildIndex (formR1);

		rndColor.randomRule.Reset ();
		int colorR = rndColor.getRandom ();
		int colorR2 = colorR;
		// Before question 3 both pattern forms share one color, so only form tells them apart.
		// From question 3 on, the second color must differ.
		if (asked >= 3) {
			do {
				if (!rndColor.randomRule.hasNumbersLeft ()) {
					rndColor.randomRule.Reset ();
				}
				colorR2 = rndColor.getRandom ();
			} while (colorR2 == colorR);
		}
		colors [0].elements [formR1].setCurrentChildIndex (colorR);
		colors [1].elements [formR2].setCurrentChildIndex (colorR2);
		colors [2].elements [formR1].setCurrentChildIndex (colorR);

		SetupLowerIce ();		

		canClick = true;

	}

	private void SetupLowerIce(){
		// Range(0,4) on ints gives 0–3. This picks three distinct pieces: the match, a same-color
		// decoy and a same-form decoy.
		int goodIceRandom = UnityEngine.Random.Range (0, 4);
		int secondGoodIceRandom;
		do {
			secondGoodIceRandom = UnityEngine.Random.Range (0, 4);
		} while(secondGoodIceRandom == goodIceRandom);

		// The answer is read from the pattern slot currentGoodIce, not from the slot being filled.
		int obsForm = (int)forms [currentGoodIce].CurrentChildIndex;

		int obsColor = (int)colors [currentGoodIce].elements [(int)obsForm].CurrentChildIndex;
		int badIceRandom;
		do {
			badIceRandom = UnityEngine.Random.Range (0, 4);
		} while(badIceRandom == goodIceRandom || badIceRandom == secondGoodIceRandom);

		Randomizer r = asked < 5 ? rndForm2 : rndForm;
		r.randomRule.Reset ();
		for (int i = 0; i < formsToClick.Length; i++) {
			if (i == goodIceRandom) {
				formsToClick [i].setCurrentChildIndex ((int)obsForm);
				colorsToClick [i].elements [(int)obsForm].setCurrentChildIndex ((int)obsColor);
			} else {
				int formR2;
				do {
					if (!r.randomRule.hasNumbersLeft ()) {
						r.randomRule.Reset ();
					}
					formR2 = r.getRandom();
				} while (formR2 == (int)obsForm);

				int colorR2 = obsColor;
				// From question 3 on, decoys also get a different color; the bad index then takes
				// the answer's form and the other index the answer's color. With form 2, color 1,
				// good=0, second=3, bad=1: piece 1 is form 2 in another color, and piece 3 is
				// another form in color 1.
				if (asked >= 3) {

					do {
						if (!rndColor.randomRule.hasNumbersLeft ()) {
							rndColor.randomRule.Reset ();
						}
						colorR2 = rndColor.getRandom ();
					} while (colorR2 == obsColor);
					if(i == badIceRandom){
						formR2 = (int)obsForm;
					} else if(i == secondGoodIceRandom){
						colorR2 = obsColor;
					}
				}

				formsToClick [i].setCurrentChildIndex (formR2);
				colorsToClick [i].elements [formR2].setCurrentChildIndex (colorR2);
			}
		}
	}
}
