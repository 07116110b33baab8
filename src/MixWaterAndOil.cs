/*
 * Runs a guided four-stage experiment in which the player selects an item and then clicks the
 * glass to apply it. The order is water bottle, ink, oil bottle, then pill. Each item handler
 * enables the glass and increments step, and GlassClicked branches on step to start that item's
 * animation coroutine. At the end, each coroutine enables only the next item's flag and moves the
 * helping hand. Movement is done with linear DOTween tweens whose durations come from timeCalc,
 * and each waits slightly longer than its tween before the next stage. After the pill sinks, a
 * particle effect's completion calls EndGame, which stops everything and calls die(1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using DG.Tweening;
using UnityEngine.UI;

public class MixWaterAndOil : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip pourWaterFX;
    public AudioClip fallInWaterFX;
    public AudioClip clickFX;
    public ParticleSystemCleaner goodEffectPrefab;
    public HelpingHandController helpingHand;

    public ObjectSequence waterBottle, oilBottle;
    public GameObject glass,secondaryGlass;
    public Animator glassAnimator;
    public GameObject ink, inkParticlePrefab;
    public Transform inkParticlePosition;
    public GameObject pill;
    public SpriteRenderer pillRenderer;
    public Transform glassPosition;
    public GameObject smokeEffect;
    public GameObject bubbleEffect;

    public float oilSurfaceYPos;
    /// <summary>
    /// Both start false; putQ enables canClick and the first item, and every click handler requires
    /// canClick.
    /// </summary>
    public bool canClick = false, canGlassClick = false;
    public bool canWaterBottleClick,canOilBottleClick,canPillClick,canInkClick;

    public float timeCalcSpeed=0.1f,inkRotateZAngle=115,waterSurfaceYPos=1.1f, waterBottomPosition=6,outOfScreenPositionY=9.2f, inkUpPositionY=8.15f;
    private TimeCalculator timeCalc;
    /// <summary>
    /// Counts selected items from 1 to 4, and GlassClicked uses it to choose which animation to
    /// run.
    /// </summary>
    private int step = 0;
    /// <summary>
    /// Recorded in Start so the bottles and ink can tween back to where they began.
    /// </summary>
    private Vector3 waterBottleInitialPos, oilBottleInitialPos, inkInitialPos;
    private bool isTutorialOn = true;

    #region Sound
    private SoundManager sManager;
    private SoundClip goodFXClip,pourWaterFXClip,fallInWaterFXClip, clickFXClip;
    #endregion

    void Start()
    {
	SoundManager.reset();
	sManager = SoundManager.getInstance();
	goodFXClip = sManager.addSound(goodFX, "SFX");
	pourWaterFXClip = sManager.addSound(pourWaterFX, "SFX");
	fallInWaterFXClip = sManager.addSound(fallInWaterFX, "SFX");
	clickFXClip = sManager.addSound(clickFX, "SFX");
	waterBottle.gameObject.GetOrAddComponent<SequenceMouseEvent> ().MouseEvent +=
			new GenericMouseEvent<ObjectSequence> .MouseDelegate (WaterBottleClicked);
	oilBottle.gameObject.GetOrAddComponent<SequenceMouseEvent> ().MouseEvent +=
			new GenericMouseEvent<ObjectSequence> .MouseDelegate (OilBottleClicked);
		glass.GetOrAddComponent<MouseEventSystem> ().MouseEvent +=
			new GenericMouseEvent<GameObject> .MouseDelegate (GlassClicked);
		ink.GetOrAddComponent<MouseEventSystem> ().MouseEvent +=
			new GenericMouseEvent<GameObject> .MouseDelegate (InkClicked);
		pill.GetOrAddComponent<MouseEventSystem> ().MouseEvent +=
			new GenericMouseEvent<GameObject> .MouseDelegate (PillClicked);
	waterBottleInitialPos = waterBottle.transform.position;
	oilBottleInitialPos = oilBottle.transform.position;
	inkInitialPos = ink.transform.position;
	// Built once in Start, so changing timeCalcSpeed afterwards has no effect on durations.
	timeCalc = new TimeCalculator (1.0f, timeCalcSpeed);
	putQ ();
    }

    private void PillClicked(GameObject target, MouseEventType type)
    {
	if (type == MouseEventType.MouseDown) {
		if (canClick && canPillClick) {
			canPillClick = false;
			sManager.Play (clickFXClip);
			canGlassClick = true;
			step++;
			SpriteRenderer sRend = target.GetComponent<SpriteRenderer>();
			// Half alpha marks the item as selected; GlassClicked restores it to full alpha when
			// the item is applied.
			sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b, 0.5f);
			if (isTutorialOn) {
				helpingHand.StopClickAnimation ();
				helpingHand.StartClickAnimation (glassPosition.position);
			}
		}
	}
    }

    /// <summary>
    /// The glass is swapped for secondaryGlass and the pill is placed above the glass's x position.
    /// It falls to the oil surface, sinks through the oil to the water surface, and then sinks to
    /// the bottom. Each stage has its own sound or effect.
    /// </summary>
    private IEnumerator PillFlyDone(float waitTime)
    {
	yield return new WaitForSeconds (waitTime);
	secondaryGlass.SetActive (true);
	glass.SetActive (false);
	pill.transform.position=new Vector3(glass.transform.position.x,pill.transform.position.y,0);
	float time = timeCalc.calcTime (pill.transform.position, new Vector3 (pill.transform.position.x, oilSurfaceYPos, 0));
	pill.transform.DOMoveY(oilSurfaceYPos,time).SetEase(Ease.Linear);
	// The extra 0.01 s makes sure the tween has finished before the next stage reads the pill's
	// position.
	yield return new WaitForSeconds(time+0.01f);
	sManager.Play (fallInWaterFXClip);
	smokeEffect.SetActive (true);
	pillRenderer.color=new Color(pillRenderer.color.r,pillRenderer.color.g,pillRenderer.color.b, 0.745f);
	time = timeCalc.calcTime (pill.transform.position, new Vector3 (pill.transform.position.x, waterSurfaceYPos, 0));
	// Sinking through oil is stretched twenty times; for example, a computed 0.05 s becomes 1 s,
	// with the shaking rotation lasting the same time.
	time *= 20;
	pill.transform.DOShakeRotation (time, 10, 10, 90).SetEase(Ease.Linear);
	pill.transform.DOMoveY(waterSurfaceYPos,time).SetEase(Ease.Linear);
	yield return new WaitForSeconds(time+0.01f);
	bubbleEffect.SetActive (true);
	time = timeCalc.calcTime (pill.transform.position, new Vector3 (pill.transform.position.x, waterBottomPosition, 0));
	// The water stage is stretched tenfold, half the oil stage's factor, with a stronger 20-degree
	// shake.
	time *= 10;
	pill.transform.DOShakeRotation (time, 20, 10, 90).SetEase(Ease.Linear);
	pill.transform.DOMoveY(waterBottomPosition,time).SetEase(Ease.Linear);
	yield return new WaitForSeconds(time+0.01f);
	sManager.Play (goodFXClip);
	ParticleSystemCleaner eSystem = Instantiate (goodEffectPrefab, glassPosition.position, Quaternion.identity);
	eSystem.ParticleSystemDone += EndGame;
    }

    private void EndGame(ParticleSystemEvent target)
    {
	Debug.Log ("END GAME GOOD");
	// Stopping coroutines and killing all tweens first keeps no animation running or calling back
	// after die.
	StopAllCoroutines ();
	DOTween.KillAll ();
	canClick = false;
	die (1);
    }

    private void InkClicked(GameObject target, MouseEventType type)
    {
	if (type == MouseEventType.MouseDown) {
		if (canClick && canInkClick) {
			canInkClick = false;
			sManager.Play (clickFXClip);
			canGlassClick = true;
			step++;
			SpriteRenderer sRend = target.GetComponent<SpriteRenderer>();
			sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b, 0.5f);
			if (isTutorialOn) {
				helpingHand.StopClickAnimation ();
				helpingHand.StartClickAnimation (glassPosition.position);
			}
		}
	}
    }

    private IEnumerator InkFlyUpDone(float waitTime)
    {
	yield return new WaitForSeconds (waitTime);
	// The ink moves sideways to 1.5 units right of the glass at its raised height, tilts, pours,
	// rights itself, and then returns first along x and then along y.
	Vector3 endPos = new Vector3(glass.transform.position.x+1.5f,ink.transform.position.y, 0);
	float time = timeCalc.calcTime (ink.transform.position, endPos);
	ink.transform.DOMoveX (endPos.x, time).SetEase(Ease.Linear);
	yield return new WaitForSeconds(time+0.01f);
	ink.transform.DORotate (new Vector3 (0, 0, inkRotateZAngle),0.5f).SetEase(Ease.Linear);
	yield return new WaitForSeconds(0.51f);
	// Four drops are spawned 0.3 s apart. Each falls to the water surface in twice its computed
	// time and is destroyed with a splash sound when its tween completes.
	for (int i = 0; i < 4; i++) {
		GameObject s_particle = Instantiate (inkParticlePrefab, inkParticlePosition.position, Quaternion.identity);
		time = timeCalc.calcTime (s_particle.transform.position, new Vector3 (s_particle.transform.position.x, waterSurfaceYPos, 0));
		s_particle.transform.DOMoveY(waterSurfaceYPos,time*2).SetEase(Ease.Linear).OnComplete (() => {
			DestroyParticle(s_particle);
		});
		yield return new WaitForSeconds(0.3f);
	}
	// Plays the glass colouring animation state on layer 0 after the drops have been released.
	glassAnimator.Play("coloreaza_pahar", 0);
	ink.transform.DORotate (new Vector3 (0, 0, 0), 0.5f).SetEase(Ease.Linear);
	yield return new WaitForSeconds(0.51f);
	endPos = new Vector3(inkInitialPos.x,ink.transform.position.y, 0);
	time = timeCalc.calcTime (ink.transform.position, endPos);
	ink.transform.DOMoveX (endPos.x, time).SetEase(Ease.Linear);
	yield return new WaitForSeconds(time+0.01f);
	time = timeCalc.calcTime (ink.transform.position, inkInitialPos);
	// InkDone runs only when the final tween completes, which unlocks the oil bottle.
	ink.transform.DOMoveY(inkInitialPos.y,time).SetEase(Ease.Linear).OnComplete(InkDone);
    }

    private void DestroyParticle(GameObject sParticle)
    {
	sManager.Play (fallInWaterFXClip);
	Destroy (sParticle);
    }

    private void InkDone()
    {
	canOilBottleClick = true;
	if (isTutorialOn) {
		helpingHand.gameObject.SetActive (true);
		helpingHand.StartClickAnimation (oilBottle.transform.position);
	}
    }

    private void GlassClicked(GameObject target, MouseEventType type)
    {
	if (type == MouseEventType.MouseDown) {
		if (canClick && canGlassClick) {
			canGlassClick = false;
			sManager.Play (clickFXClip);
			Vector3 endPos;
			float time;
			// The step value tells which item was last selected: 1 for water, 2 for ink, 3 for
			// oil, and anything else for the pill, as the fourth stage.
			if (step == 1) {
				SpriteRenderer sRend = waterBottle.CurrentChild.GetComponent<SpriteRenderer>();
				sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b,1);
				if (isTutorialOn) {
					helpingHand.StopClickAnimation ();
					helpingHand.gameObject.SetActive (false);
				}
				// The item rises to outOfScreenPositionY before the pour coroutine starts, and the
				// coroutine waits for this tween's duration plus 0.01 s.
				endPos = new Vector3(waterBottle.transform.position.x,outOfScreenPositionY, 0);
				time = timeCalc.calcTime (waterBottle.transform.position, endPos);
				waterBottle.transform.DOMoveY (outOfScreenPositionY, time).SetEase(Ease.Linear);
				StartCoroutine (WaterBottleFlyDone(time+0.01f));

			} else if (step == 2) {   // ink
				SpriteRenderer sRend = ink.GetComponent<SpriteRenderer>();
				sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b,1);
				if (isTutorialOn) {
					helpingHand.StopClickAnimation ();
					helpingHand.gameObject.SetActive (false);
				}
				endPos = new Vector3(ink.transform.position.x,inkUpPositionY, 0);
				time = timeCalc.calcTime (ink.transform.position, endPos);
				ink.transform.DOMoveY (inkUpPositionY, time).SetEase(Ease.Linear);
				StartCoroutine (InkFlyUpDone(time+0.01f));

			} else if (step == 3) {
				SpriteRenderer sRend = oilBottle.CurrentChild.GetComponent<SpriteRenderer>();
				sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b,1);
				if (isTutorialOn) {
					helpingHand.StopClickAnimation ();
					helpingHand.gameObject.SetActive (false);
				}
				endPos = new Vector3(oilBottle.transform.position.x,outOfScreenPositionY, 0);
				time = timeCalc.calcTime (oilBottle.transform.position, endPos);
				oilBottle.transform.DOMoveY (outOfScreenPositionY, time).SetEase(Ease.Linear);
				StartCoroutine (OilBottleFlyDone(time+0.01f));

			} else {  // pill
				SpriteRenderer sRend = pill.GetComponent<SpriteRenderer>();
				sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b,1);
				if (isTutorialOn) {
					helpingHand.StopClickAnimation ();
					helpingHand.gameObject.SetActive (false);
				}
				endPos = new Vector3(pill.transform.position.x,outOfScreenPositionY, 0);
				time = timeCalc.calcTime (pill.transform.position, endPos);
				pill.transform.DOMoveY (outOfScreenPositionY, time).SetEase(Ease.Linear);
				StartCoroutine (PillFlyDone(time+0.01f));
			}
		}
	}
    }

    private void OilBottleClicked(ObjectSequence target, MouseEventType type)
    {
	if (type == MouseEventType.MouseDown) {
		if (canClick && canOilBottleClick) {
			canOilBottleClick = false;
			sManager.Play (clickFXClip);
			canGlassClick = true;
			step++;
			SpriteRenderer sRend = target.CurrentChild.GetComponent<SpriteRenderer>();
			sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b, 0.5f);
			if (isTutorialOn) {
				helpingHand.StopClickAnimation ();
				helpingHand.StartClickAnimation (glassPosition.position);
			}
		}
	}
    }

    private IEnumerator OilBottleFlyDone(float waitTime)
    {
	yield return new WaitForSeconds (waitTime);
	sManager.Play (pourWaterFXClip);
	glassAnimator.Play ("toarna_ulei_pahar", 0);
	// A fixed wait after the pour animation starts, before the bottle switches to child index 1
	// and tweens back to its start height.
	yield return new WaitForSeconds (1.571f);
	oilBottle.setCurrentChildIndex (1);
	float time = timeCalc.calcTime (oilBottle.transform.position, oilBottleInitialPos);
	// OilBottleDone unlocks the pill only after the bottle is back in place.
	oilBottle.transform.DOMoveY (oilBottleInitialPos.y, time).SetEase(Ease.Linear).OnComplete(OilBottleDone);
    }

    private void OilBottleDone()
    {
	canPillClick = true;
	if (isTutorialOn) {
		helpingHand.gameObject.SetActive (true);
		helpingHand.StartClickAnimation (pill.transform.position);
	}
    }

    private void WaterBottleClicked(ObjectSequence target, MouseEventType type)
    {
	if (type == MouseEventType.MouseDown) {
		if (canClick && canWaterBottleClick) {
			canWaterBottleClick = false;
			sManager.Play (clickFXClip);
			canGlassClick = true;
			step++;
			SpriteRenderer sRend = target.CurrentChild.GetComponent<SpriteRenderer>();
			sRend.color = new Color(sRend.color.r,sRend.color.g,sRend.color.b, 0.5f);
			if (isTutorialOn) {
				helpingHand.StopClickAnimation ();
				helpingHand.StartClickAnimation (glassPosition.position);
			}
		}
	}
    }

    private IEnumerator WaterBottleFlyDone(float waitTime)
    {
	yield return new WaitForSeconds (waitTime);
	sManager.Play (pourWaterFXClip);
	glassAnimator.Play ("toarna_apa_pahar", 0);
	yield return new WaitForSeconds (1.571f);
	waterBottle.setCurrentChildIndex (1);
	float time = timeCalc.calcTime (waterBottle.transform.position, waterBottleInitialPos);
	// WaterBottleDone unlocks the ink only after the bottle has returned.
	waterBottle.transform.DOMoveY (waterBottleInitialPos.y, time).SetEase(Ease.Linear).OnComplete(WaterBottleDone);
    }

    private void WaterBottleDone()
    {
	canInkClick = true;
	if (isTutorialOn) {
		helpingHand.gameObject.SetActive (true);
		helpingHand.StartClickAnimation (ink.transform.position);
	}
    }

    /// <summary>
    /// Resets the sequence to the first stage: step 0, with only the water bottle selectable.
    /// </summary>
    void putQ()
    {
	step = 0;
	if (isTutorialOn) {
		helpingHand.StartClickAnimation (waterBottle.transform.position);
	}
	canClick = true;
	canWaterBottleClick = true;
    }
}
