/*
 * Runs a timed glass-picking round: putQ picks a glass at random and lowers the rope above it.
 * RopeMoveDownDone opens input for ropeWaitTime seconds, with a helping hand pointing at the
 * target until the first correct click. A click drops the salt over the clicked glass and spawns
 * particles. If the rope is still lowered afterwards, a correct click parents the glass's cube to
 * the rope and a wrong one switches the cube to child 1. The rope then rises carrying any attached
 * cube, and the next putQ resets cubes. The game ends with die(1) after toAsk rounds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Visual;
using System;
using EduUtils.Events;

using EduUtils.Interface;
using EduUtils.Sound;

public class WhackAnIcecream : MainGameScript {

	public float timeCalcSpeed = 0.2f;
	public float timeCalcSpeed2 = 0.01f;
	public float ropeWaitTime = 3.0f;
	public float saltDescendYPos = 5.0f;

	public AudioClip goodFX;
    public AudioClip badFX;
    public ParticleSystemCleaner goodEffectPrefab;
	public HelpingHandController helpingHand;
	public GameObject[] glasses;
	public ObjectSequence[] cubes;
	public Transform rope;
	public GameObject ropeEnd;
	public Transform salt;
	public GameObject saltParticlePrefab;
	public Transform[] saltParticleSpawnPositions;

	public int toAsk = 5;

	public bool canClick = false;

	/// <summary>
	/// Used to turn start and end positions into tween durations: timeCalc for rope and salt,
	/// timeCalc2 for particles.
	/// </summary>
	private TimeCalculator timeCalc;
	private TimeCalculator timeCalc2;

	private Randomizer rndGlass;
	private Randomizer rndSaltSpawnPosition;

	private int currentGlass;

	private float ropeInitialYPos;
	private float saltInitialYPos;

	private Vector3[] cubesInitialPositions;
	private Vector3 helpingHandInitialPosition;

	private int asked = 0;

	private bool isHelpingHandShowing = true;
	/// <summary>
	/// False only while the rope rests at the glass; GenerateSaltParticles checks it to decide
	/// whether a cube can still be caught.
	/// </summary>
	private bool isRopeMoving = true;

	private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;

	// Use this for initialization
	void Start () {
		SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");

        foreach (var g in glasses){
			g.GetOrAddComponent<MouseEventSystem>().MouseEvent += GlassClicked;
		}

		cubesInitialPositions = new Vector3[cubes.Length];
		for (int i = 0; i < cubes.Length; i++) {
			cubesInitialPositions [i] = cubes [i].transform.position;	
		}

		timeCalc = new TimeCalculator (1.0f, timeCalcSpeed);
		timeCalc2 = new TimeCalculator (1.0f, timeCalcSpeed2);
		rndGlass = new Randomizer (glasses, false);
		rndSaltSpawnPosition = new Randomizer (saltParticleSpawnPositions, false);
		ropeInitialYPos = rope.position.y;
		saltInitialYPos = salt.position.y;
		helpingHandInitialPosition = helpingHand.transform.position;
		putQ ();
	}

	private void GlassClicked(GameObject target, MouseEventType type){
		if (type == MouseEventType.MouseUp && canClick) {
			
			// Closed on any click, so each round takes at most one click.
			canClick = false;
			int targetIndex = Array.IndexOf (glasses, target);
			if (targetIndex == currentGlass) {
                sManager.Play(goodFXClip);
                UnityEngine.Debug.Log ("GOOD CLICK");
				if (isHelpingHandShowing) {
					isHelpingHandShowing = false;
					helpingHand.doCircleAnimation = false;
					helpingHand.StopClickAnimation ();
					// The hand is destroyed after the first correct click and is not shown again.
					Destroy (helpingHand.gameObject);
				}

	            AnimateSalt(true, target, targetIndex);

			} else {
                sManager.Play(badFXClip);
                UnityEngine.Debug.Log ("BAD CLICK");

				AnimateSalt(false, target, targetIndex);
			}
		}
	}
		
	private void AnimateSalt(Boolean isGoodClick, GameObject target, int targetIndex){

		// Places the salt 1 unit right of the clicked glass at its start height before it
		// descends.
		salt.transform.position = new Vector3 (glasses [targetIndex].transform.position.x + 1, saltInitialYPos, 0);
		float dTime = timeCalc.calcTime (salt.transform.position, new Vector3 (salt.transform.position.x, saltDescendYPos, 0));
		salt.transform.DOMoveY (saltDescendYPos, dTime).SetEase(Ease.Linear);

        StartCoroutine(GenerateSaltParticles(targetIndex, isGoodClick, dTime));

        // Shakes for 1 second after arriving, then rises starting at dTime + 1, after the shake.
        salt.transform.DOShakeRotation (1, 30, 10, 90, true).SetDelay (dTime).SetEase (Ease.Linear);
        salt.transform.DOMoveY (saltInitialYPos, dTime).SetDelay (dTime + 1.0f ).SetEase (Ease.Linear);

	}

		IEnumerator GenerateSaltParticles(int targetIndex, bool isGoodClick, float waitTime){
			yield return new WaitForSeconds (waitTime);
			// Ten particles, 0.1 s apart, each falling to 1 unit above the clicked cube and
			// destroyed on arrival.
			for (int i = 0; i < 10; i++) {
				if (!rndSaltSpawnPosition.randomRule.hasNumbersLeft ()) {
					rndSaltSpawnPosition.randomRule.Reset ();
				}
				var saltParticle = Instantiate (saltParticlePrefab,
					                   saltParticleSpawnPositions [rndSaltSpawnPosition.getRandom ()].position, Quaternion.identity);
				float targetYPos = cubes [targetIndex].transform.position.y + 1.0f;
				var dTime2 = timeCalc2.calcTime (saltParticle.transform.position, new Vector3 (saltParticle.transform.position.x, targetYPos, 0));
				saltParticle.transform.DOMoveY (targetYPos, dTime2).SetEase (Ease.Linear).OnComplete (() => {
					Destroy (saltParticle);
				});
				yield return new WaitForSeconds (0.1f);
			}

			// If the rope has started rising by now, the cube is marked with child 1 even for a
			// correct click.
			if (!isRopeMoving) {
				if (!isGoodClick) {
					cubes [targetIndex].setCurrentChildIndex (1);
				} else {
					ropeEnd.SetActive (true);
					// Parenting makes the cube ride up with the rope; putQ clears the parent and
					// restores its position.
					cubes [targetIndex].transform.parent = rope.transform;
				}
			} else {
				cubes [targetIndex].setCurrentChildIndex (1);
			}
				
		}

	private void putQ(){
		asked++;

		for (int i = 0; i < cubes.Length; i++) {
			cubes [i].transform.parent = null;
			cubes [i].transform.position = cubesInitialPositions [i];
		}

		// Resets the rule when it runs out of numbers, so getRandom can always draw.
		if (!rndGlass.randomRule.hasNumbersLeft ()) {
			rndGlass.randomRule.Reset ();	
		}

		currentGlass = rndGlass.getRandom ();
		if (ropeEnd.activeSelf) {
			ropeEnd.SetActive (false);
		}
		rope.position = new Vector3 (glasses [currentGlass].transform.position.x, ropeInitialYPos, 0);
		// The rope stops 5 units above the chosen glass.
		float targetYPos = glasses [currentGlass].transform.position.y + 5;
		float dTime = timeCalc.calcTime (rope.position, new Vector3(glasses[currentGlass].transform.position.x, targetYPos, 0));

		// The descent time is passed on, so the rise later takes half of it and the next question
		// waits the full amount.
		rope.DOMoveY (targetYPos, dTime).SetEase(Ease.Linear).OnComplete(() => RopeMoveDownDone(dTime));


	}

	private void RopeMoveDownDone(float dTime){

		canClick = true;
		isRopeMoving = false;
		// Returns cubes left at child 1 from the previous round to child 0.
		ResetCubes ();

		if (isHelpingHandShowing) {
			helpingHand.transform.position = helpingHandInitialPosition;
			if (!helpingHand.gameObject.activeSelf) {
				helpingHand.gameObject.SetActive (true);
			}
			helpingHand.StartClickAnimation (glasses [currentGlass].transform.position);
		}

		StartCoroutine (StartRopeMoveUp (dTime));
	}

	IEnumerator StartRopeMoveUp(float dTime){
	
		// The click window lasts ropeWaitTime seconds after the rope arrives.
		yield return new WaitForSeconds (ropeWaitTime);
		canClick = false;
		isRopeMoving = true;
		if (isHelpingHandShowing) {
			helpingHand.StopClickAnimation ();
			helpingHand.gameObject.SetActive (false);
		}

		// Rises in dTime/2, then resets cube children and hides ropeEnd.
		rope.DOMoveY (ropeInitialYPos, dTime / 2).SetEase (Ease.Linear).OnComplete (ResetCubes);
		// asked is counted at the start of putQ, so this ends the game after the toAsk-th round.
		if (asked >= toAsk) {
			CancelInvoke ();
			DOTween.KillAll ();
			die (1);
		} else {
			// Called by name after dTime, so the next round starts dTime/2 after the rope is back
			// at the top.
			Invoke ("putQ", dTime);
		}
	}

	void ResetCubes(){
		if (ropeEnd.activeSelf) {
			ropeEnd.SetActive(false);
		}

		foreach (var c in cubes) {
			if (c.CurrentChildIndex == 1) {
				c.setCurrentChildIndex (0);
			}
		}
	}
}
