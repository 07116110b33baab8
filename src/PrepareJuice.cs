/*
 * Runs a four-round drink-making game: a spoken prompt names a syrup, then a fruit, then a straw,
 * and the player clicks the matching item and then the glass to add it, ending every round by
 * dropping ice into the glass. Round 1 uses only syrup, round 2 adds fruit, and rounds 3 and 4 add
 * the straw. Each item click checks the shared canClick gate and its own flag, advances step and
 * arms canGlassClick. GlassClicked picks an animation from step and asked, and each animation's
 * completion handler opens the next item and plays its prompt. After the ice sinks, IceDone either
 * calls ResetGame and putQ for the next round, or calls EndGame after round 4.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using System.Collections;

using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;

public class PrepareJuice : MainGameScript
{
	/// <summary>
	/// Master gate checked by every click handler: putQ sets it once a round is fully set up, and
	/// EndGame clears it.
	/// </summary>
	public bool canClick = false;
	/// <summary>
	/// Set by each accepted item or ice click and cleared by the glass click, so the glass takes
	/// one click per picked item.
	/// </summary>
	public bool canGlassClick = false;
    /// <summary>
    /// Each item flag is cleared right after its correct click, so repeat clicks cannot advance
    /// step twice; the done handlers open the next item's flag.
    /// </summary>
    public bool canSirupClick = true;
    public bool canFruitClick = false;
    public bool canStrawClick = false;
    public bool canIceClick = false;

	public AudioClip goodFX;
	public AudioClip badFX;
	public AudioClip clickFX;
	public AudioClip fallInWaterFX;

	/// <summary>
	/// Syrup and fruit prompts are indexed by the child index the sequence shows, but straw prompts
	/// by position in straws, so each array's order must match.
	/// </summary>
	public AudioClip[] speechSirupFX;
	public AudioClip[] speechFruitFX;
	public AudioClip[] speechStrawFX;

	public ParticleSystemCleaner goodEffectPrefab;

	/// <summary>
	/// Passed to TimeCalculator; every distance-based tween duration below comes from its calcTime.
	/// </summary>
	public float timeCalcSpeed = 0.1f;

	public HelpingHandController helpingHand;

	public GameObject reListenButton;

	public ObjectSequence glass;
	public ObjectSequence glassFruit;
	public ObjectSequence glassStraw;

	public ObjectSequence[] sirups;
	/// <summary>
	/// Parallel to sirups: the pour origin for the bottle at the same index.
	/// </summary>
	public Transform[] sirupParticlePositions;

	public ObjectSequence[] fruits;

	public GameObject[] straws;

	public GameObject carbonIce;
	public SpriteRenderer carbonIceRenderer;

	public GameObject sirupParticlePrefab;

	/// <summary>
	/// Z tilt used while pouring; the bottle is rotated back to zero afterwards.
	/// </summary>
	public float sirupRotateZAngle = -75f;

	/// <summary>
	/// World Y targets: syrup drops stop 0.3 above waterSurfaceYPos, the ice first drops to the
	/// surface, then sinks to waterBottomPosition.
	/// </summary>
	public float waterSurfaceYPos = 1.1f;
	public float waterBottomPosition = 6f;

	public GameObject waterSplash;
	public GameObject steamEffect;

	public GameObject smokeEffect;
	/// <summary>
	/// Parallel arrays filled by index in IceFlyUpDone; AnimateCloud and ResetGame use element 3,
	/// so at least four children are required.
	/// </summary>
	public GameObject[] smokeEffectChilds;
	public SpriteRenderer[] smokeEffectChildRenderers;

	/// <summary>
	/// Parallel to straws; only used to place the helping hand on the correct straw.
	/// </summary>
	public Transform[] strawPositions;

	/// <summary>
	/// Loop condition of AnimateCloud; ResetGame clears it to end the cloud sway.
	/// </summary>
	bool isCloudAnimating = false;

	/// <summary>
	/// Current round number, incremented at the start of putQ, so it runs 1 to 4.
	/// </summary>
	int asked = 0;

	TimeCalculator timeCalc;

	private bool isTutorialOn = true;

	/// <summary>
	/// Accepted clicks this round, ice included. For example, in round 2 the syrup makes it 1, the
	/// fruit 2 and the ice 3; GlassClicked reads it to choose the animation.
	/// </summary>
	int step = 0;

	int selectedFruitIndex;

	Vector3[] sirupInitialPositions;
	Vector3[] fruitInitialPositions;
	/// <summary>
	/// Captured once in Start so ResetGame can put the ice back after it sank.
	/// </summary>
	Vector3 iceInitialPosition;

	Randomizer rndSirup;
	Randomizer rndFruit;
	Randomizer rndStraw;

	/// <summary>
	/// Array positions of the correct syrup bottle, fruit and straw for this round.
	/// </summary>
	int goodSirupIndex;
	int goodFruitIndex;
	int goodStrawIndex;

	/// <summary>
	/// Previous round's syrup and fruit child index and straw array position; -1 lets any first
	/// draw through the repeat checks in putQ.
	/// </summary>
	int lastSirup = -1;
	int lastFruit = -1;
	int lastStraw = -1;  

	/// <summary>
	/// Remembered at the correct click so the later glass click knows which object to animate.
	/// </summary>
	ObjectSequence selectedSirup;
	ObjectSequence selectedFruit;
	GameObject selectedStraw;

	/// <summary>
	/// Saved at the syrup click so SirupFlyDone can fly the bottle back.
	/// </summary>
	Vector3 selectedSirupInitialPos;

	Coroutine cloudAnimateCoroutine;

	SoundManager sManager;
	SoundClip goodFXClip;
	SoundClip badFXClip;
	SoundClip clickFXClip;
	SoundClip fallInWaterFXClip;
	SoundClip[] speechSirupFXClip;
	SoundClip[] speechFruitFXClip;
	SoundClip[] speechStrawFXClip;

	/// <summary>
	/// Handles of the last prompts played, kept so StopAllSpeechSounds can cut them before a new
	/// prompt.
	/// </summary>
	AudibleSound reListenSoundSirup;
    AudibleSound reListenSoundFruit;
    AudibleSound reListenSoundStraw;

	/// <summary>
	/// Registers every clip with the sound manager under the SFX or VOICE group and keeps the
	/// returned handles, because playback goes through them. It then hooks the click handlers and
	/// builds the randomizers and the timer. putQ comes last because it needs all of these.
	/// </summary>
	void Start()
	{
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		goodFXClip = sManager.addSound(goodFX, "SFX");
		badFXClip = sManager.addSound(badFX, "SFX");
		clickFXClip = sManager.addSound(clickFX, "SFX");
		fallInWaterFXClip = sManager.addSound(fallInWaterFX, "SFX");
		speechSirupFXClip = new SoundClip[speechSirupFX.Length];
		for (int i = 0; i < speechSirupFX.Length; i++)
		{
			speechSirupFXClip[i] = sManager.addSound(speechSirupFX[i], "VOICE");
		}
		speechFruitFXClip = new SoundClip[speechFruitFX.Length];
		for (int i = 0; i < speechFruitFX.Length; i++)
		{
			speechFruitFXClip[i] = sManager.addSound(speechFruitFX[i], "VOICE");
		}
		speechStrawFXClip = new SoundClip[speechStrawFX.Length];
		for (int i = 0; i < speechStrawFX.Length; i++)
		{
			speechStrawFXClip[i] = sManager.addSound(speechStrawFX[i], "VOICE");
		}

		// The handlers receive every mouse event type and each one ignores everything but MouseUp.
		glass.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += new GenericMouseEvent<ObjectSequence>.MouseDelegate (GlassClicked);
		carbonIce.GetOrAddComponent<MouseEventSystem>().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate(IceClicked);
		reListenButton.GetOrAddComponent<MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (ReListenButtonClicked);

		foreach (ObjectSequence sirup in sirups)
		{
			sirup.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += new GenericMouseEvent<ObjectSequence>.MouseDelegate (SirupClicked);
		}

		foreach (ObjectSequence fruit in fruits)
		{
			fruit.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += new GenericMouseEvent<ObjectSequence>.MouseDelegate (FruitClicked);
		}

		foreach (GameObject straw in straws)
		{
			straw.GetOrAddComponent<MouseEventSystem>().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate(StrawClicked);
		}

		rndSirup = new Randomizer(sirups);
		rndFruit = new Randomizer(fruits);
		rndStraw = new Randomizer(straws);

		// All tween durations are derived through this calculator.
		timeCalc = new TimeCalculator(1f, timeCalcSpeed);

		iceInitialPosition = carbonIce.transform.position;

		putQ();
	}

    /// <summary>
    /// Accepts only the straw at goodStrawIndex. A wrong straw just plays the bad sound and leaves
    /// every flag as it was.
    /// </summary>
    private void StrawClicked(GameObject target, MouseEventType type)
    {
		if (type != MouseEventType.MouseUp)
			return;

		if (!canClick)
            return;

        if (!canStrawClick)
            return;

        // An object not in straws gives -1, which never equals goodStrawIndex.
        int rs = System.Array.IndexOf(straws, target);
        if (rs == goodStrawIndex) //good click
        {
            Debug.Log("GOOD CLICK");
            sManager.Play(goodFXClip);
            canStrawClick = false; //temporarily stop click if user already clicked good straw
            canGlassClick = true;
            step++;

            selectedStraw = target;

            // Half alpha marks the straw as picked; DoStrawStuff sets it back to 1 when the glass
            // is clicked.
            SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.5f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(glass.transform.position);
            }
        }
        else //bad click
        {
            Debug.Log("BAD CLICK");
            sManager.Play(badFXClip);
        }
    }

    /// <summary>
    /// Hides the clicked straw and shows glassStraw at the same index, so glassStraw's children
    /// must follow the straws order. The tutorial flag is cleared and set again only in round 3, so
    /// the hand points at the ice in round 3 but not in round 4.
    /// </summary>
    IEnumerator StrawFlyDone(GameObject currentStraw, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        currentStraw.SetActive(false);
        int index = System.Array.IndexOf(straws, currentStraw);
        glassStraw.setCurrentChildIndex(index);
        glassStraw.gameObject.SetActive(true);
        if (isTutorialOn)
        {
            isTutorialOn = false;
        }

        if (asked == 3)
        {
            isTutorialOn = true;
        }

        canIceClick = true;
        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(carbonIce.transform.position);
        }
    }

	/// <summary>
	/// Stops coroutines and tweens first so no pending animation or done handler keeps changing the
	/// scene, then locks input and reports result 1 to die.
	/// </summary>
	private void EndGame()
    {
        StopAllCoroutines();
        DOTween.KillAll();

        Debug.Log("END GAME GOOD");

        canClick = false;

        die(1);
    }

	/// <summary>
	/// Replays the prompt for the current stage, chosen by asked and step. In round 2, step 0
	/// replays the syrup and any later step the fruit; from round 3, step 0 is syrup, 1 fruit and 2
	/// or more straw. step rises at the correct item click, so the next prompt takes over before
	/// the glass is clicked.
	/// </summary>
	private void ReListenButtonClicked(GameObject target, EduUtils.Events.MouseEventType type)
	{
		if (type != EduUtils.Events.MouseEventType.MouseUp)
			return;

		if (!canClick)
            return;

		if (asked == 1)
		{
			ListenToSirup();
		}
		else if (asked == 2)
		{
			if (step == 0)
			{
				ListenToSirup();
			}
			else
			{
				ListenToFruit();
			}
		}
		else
		{
			if (step == 0)
			{
				ListenToSirup();
			}
			else if (step == 1)
			{
				ListenToFruit();
			}
			else
			{
				ListenToStraw();
			}
		}
	}

	/// <summary>
	/// Stops any prompt still playing so two prompts never overlap; the null checks cover handles
	/// not yet assigned.
	/// </summary>
	void StopAllSpeechSounds()
	{
		if (reListenSoundSirup != null)
		{
			if (reListenSoundSirup.isPlaying)
			{
				reListenSoundSirup.Stop();
			}
		}

		if (reListenSoundFruit != null)
		{
			if (reListenSoundFruit.isPlaying)
			{
				reListenSoundFruit.Stop();
			}
		}

		if (reListenSoundStraw != null)
		{
			if (reListenSoundStraw.isPlaying)
			{
				reListenSoundStraw.Stop();
			}
		}
	}

	private void ListenToSirup()
	{
		StopAllSpeechSounds();

		Debug.Log("Sirup to use: " + sirups[goodSirupIndex].CurrentChild.name);
		// The clip is picked by the bottle's child index, not its array position.
		reListenSoundSirup = sManager.Play(speechSirupFXClip[sirups[goodSirupIndex].CurrentChildIndex]);
	}

	private void ListenToFruit()
	{
		StopAllSpeechSounds();

		Debug.Log("Fruit to use: " + fruits[goodFruitIndex].CurrentChild.name);
		reListenSoundFruit = sManager.Play(speechFruitFXClip[fruits[goodFruitIndex].CurrentChildIndex]);
	}

	private void ListenToStraw()
	{
		StopAllSpeechSounds();

		Debug.Log("Straw to use: " + straws[goodStrawIndex].name);
		// Unlike syrup and fruit, the straw clip is picked by array position.
		reListenSoundStraw = sManager.Play(speechStrawFXClip[goodStrawIndex]);
	}

    /// <summary>
    /// Same pattern as StrawClicked: only the fruit at goodFruitIndex advances the round, and a
    /// wrong fruit just plays the bad sound.
    /// </summary>
    private void FruitClicked(ObjectSequence target, MouseEventType type)
    {
		if (type != MouseEventType.MouseUp)
			return;

		if (!canClick)
            return;

        if (!canFruitClick)
            return;

        // Stored on every fruit click, wrong ones included.
        selectedFruitIndex = System.Array.IndexOf(fruits, target);

        if (selectedFruitIndex == goodFruitIndex ) //good click
        {
            Debug.Log("GOOD CLICK");
            sManager.Play(goodFXClip);
            canFruitClick = false; //temporarily stop click if user already clicked good fruit
            canGlassClick = true;
            step++;

            selectedFruit = target;

            SpriteRenderer renderer = target.CurrentChild.GetComponent<SpriteRenderer>();
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.5f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(glass.transform.position);
            }
        }
        else //bad click
        {
            Debug.Log("BAD CLICK");
            sManager.Play(badFXClip);
        }
    }

    /// <summary>
    /// glassFruit shows the same child index as the clicked fruit, so both sequences must hold
    /// their fruits in the same order.
    /// </summary>
    IEnumerator FruitFlyDone(ObjectSequence currentFruit, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        currentFruit.gameObject.SetActive(false);
        glassFruit.setCurrentChildIndex(currentFruit.CurrentChildIndex);
        glassFruit.gameObject.SetActive(true);

        FruitDone();
    }

    /// <summary>
    /// Clears the tutorial and re-enables it selectively. In round 2 the straw stage is skipped,
    /// the ice opens and the hand points at it. In round 3 the hand points at the correct straw. In
    /// round 4 there is no hand.
    /// </summary>
    private void FruitDone()
    {
        if (isTutorialOn)
        {
            isTutorialOn = false;
        }

        if (asked == 2)
        {
            canIceClick = true;
            isTutorialOn = true;
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(carbonIce.transform.position);
        }
        else
        {
            canStrawClick = true;

            if (asked == 3)
            {
                isTutorialOn = true;
            }

            Debug.Log("Straw to use: " + straws[goodStrawIndex].name);
            StopAllSpeechSounds();
            reListenSoundStraw = sManager.Play(speechStrawFXClip[goodStrawIndex]);
            if (isTutorialOn)
            {
                helpingHand.gameObject.SetActive(true);
                helpingHand.StartClickAnimation(strawPositions[goodStrawIndex].transform.position);
            }
        }
    }

	/// <summary>
	/// Accepts only the bottle at goodSirupIndex and arms the glass. A wrong bottle only plays the
	/// bad sound.
	/// </summary>
	private void SirupClicked(ObjectSequence target, MouseEventType type)
	{
		if (type != MouseEventType.MouseUp)
			return;

		if (!canClick)
            return;

        if (!canSirupClick)
            return;

		if (System.Array.IndexOf(sirups, target) == goodSirupIndex)
		{
			Debug.Log("GOOD CLICK");
			sManager.Play(goodFXClip);
            canSirupClick = false; //temporarily stop click if user already clicked good sirup bottle
            canGlassClick = true;
            step++;

            selectedSirup = target;

            selectedSirupInitialPos = selectedSirup.transform.position;

            SpriteRenderer renderer = target.CurrentChild.GetComponent<SpriteRenderer>();
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.5f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(glass.transform.position);
            }
        }
        else //bad click
        {
            Debug.Log("BAD CLICK");
            sManager.Play(badFXClip);
        }
	}

    /// <summary>
    /// Waits for the flight to the glass, tilts the bottle over 0.5 s, drops four syrup particles
    /// 0.2 s apart, tilts it back and flies it home, where SirupDone runs. The 0.501 s waits run
    /// just past each 0.5 s tween so the next move starts after it ends.
    /// </summary>
    IEnumerator SirupFlyDone(ObjectSequence currentSirup, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        //pour sirup
        currentSirup.transform.DORotate(new Vector3(0, 0, sirupRotateZAngle), 0.5f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.501f);

        //spawn sirup particle
        for (int i = 0; i < 4; i++)
        {
            // The spawn point uses goodSirupIndex, which is the selected bottle because only the
            // correct bottle can be selected.
            GameObject strawberryParticle = Instantiate(sirupParticlePrefab, sirupParticlePositions[goodSirupIndex].position, Quaternion.identity) as GameObject;
            // The drop shows the same child index as the bottle being poured.
            strawberryParticle.GetComponent<ObjectSequence>().setCurrentChildIndex(selectedSirup.CurrentChildIndex);

            // A fresh copy per iteration, so each OnComplete lambda captures its own index rather
            // than the shared loop variable, which would read 4 when the lambdas run.
            int particleIndex = i;
            float animTime = timeCalc.calcTime(strawberryParticle.transform.position, new Vector3(strawberryParticle.transform.position.x, waterSurfaceYPos + 0.3f, 0f));
            // Drops fall for twice the calculated time, so they move slower than the other tweens.
            strawberryParticle.transform.DOMoveY(waterSurfaceYPos + 0.3f, animTime * 2f, false).SetEase(Ease.InSine).OnComplete(() => DestroyParticle(strawberryParticle, particleIndex)); 

            yield return new WaitForSeconds(0.2f);
        }

        //return sirup to its original position and rotation
        currentSirup.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.501f);

        float yesdAnimTime = timeCalc.calcTime(selectedSirup.gameObject.transform.position, selectedSirupInitialPos);
        selectedSirup.transform.DOMove(selectedSirupInitialPos, yesdAnimTime, false).SetEase(Ease.InSine).OnComplete(SirupDone);
    }

    /// <summary>
    /// Every drop plays the splash and is destroyed, but only drop index 1 fills the glass. It
    /// switches the glass to child selectedSirup index + 1 (for example, bottle child 2 gives glass
    /// child 3), since glass child 0 is the empty glass ResetGame restores. The glass then fades in
    /// from 0.25 to 1 over 2 s.
    /// </summary>
    void DestroyParticle(GameObject sParticle, int i)
    {
        if (i == 1)
        {
            glass.setCurrentChildIndex(selectedSirup.CurrentChildIndex+1);
            SpriteRenderer renderer = glass.CurrentChild.GetComponent<SpriteRenderer>();
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.25f);
            renderer.DOFade(1.0f, 2f).SetEase(Ease.InSine);
        }
        sManager.Play(fallInWaterFXClip);
        Destroy(sParticle);
    }

    /// <summary>
    /// In round 1 the ice comes next. Otherwise the fruit stage opens with its prompt, and round 2
    /// turns the tutorial on so the hand shows the correct fruit.
    /// </summary>
    private void SirupDone()
    {
        if (asked == 1)
        {
            canIceClick = true;
            if (isTutorialOn)
            {
                helpingHand.gameObject.SetActive(true);
                helpingHand.StartClickAnimation(carbonIce.transform.position);
            }
        }
        else
        {            
            canFruitClick = true;

            Debug.Log("Fruit to use: " + fruits[goodFruitIndex].CurrentChild.name);
            StopAllSpeechSounds();
            reListenSoundFruit = sManager.Play(speechFruitFXClip[fruits[goodFruitIndex].CurrentChildIndex]);

            if (asked == 2)
            {
                isTutorialOn = true;
                helpingHand.gameObject.SetActive(true);
                helpingHand.StartClickAnimation(fruits[goodFruitIndex].transform.position);
            }
        }
    }

	/// <summary>
	/// There is no wrong ice: any MouseUp while canIceClick is set is accepted, marks the ice at
	/// half alpha and arms the glass.
	/// </summary>
	private void IceClicked(GameObject target, MouseEventType type)
	{
		if (type != MouseEventType.MouseUp)
			return;

		if (!canClick)
            return;

        if (!canIceClick)
            return;

        sManager.Play(clickFXClip);
        canIceClick = false; //temporarily stop click if user already clicked ice
        canGlassClick = true;
        step++;

        SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
        renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.5f);

        if (isTutorialOn)
        {
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(glass.transform.position);
        }
	}

	/// <summary>
	/// Dispatch on step and asked: step 1 pours syrup; step 2 adds fruit from round 2 on, otherwise
	/// ice; step 3 adds the straw from round 3 on, otherwise ice; step 4 always ice. For example,
	/// in round 1 the ice click makes step 2 with asked 1, so the ice drops.
	/// </summary>
	private void GlassClicked(ObjectSequence target, MouseEventType type)
	{
        if (type != MouseEventType.MouseUp)
            return;

        if (!canClick)
			return;

        if (type != MouseEventType.MouseUp)
            return;

        if (!canClick)
            return;

        if (!canGlassClick)
            return;


            sManager.Play(clickFXClip);
        // Cleared before the animation starts so further glass clicks cannot start a second one.
        canGlassClick = false;

        if (step == 1)
        {
            DoSirupStuff();
        }
        else if (step == 2)
        {
            if (asked >= 2)
            {
                DoFruitStuff();
            }
            else
            {
                DoCarbonIceStuff();
            }
        }
        else if (step == 3)
        {
            if (asked >= 3)
            {
                DoStrawStuff();
            }
            else
            {
                DoCarbonIceStuff();
            }
        }
        else
        {
            DoCarbonIceStuff();
        }
    }

    /// <summary>
    /// Restores the ice's alpha, hides the hand and raises the ice straight up to y 6. After that
    /// tween plus 0.01 s, IceFlyUpDone drops it into the glass.
    /// </summary>
    void DoCarbonIceStuff()
    {
        SpriteRenderer spriteRenderer = carbonIce.GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);

        if (isTutorialOn)
        {
            helpingHand.StopClickAnimation();
            helpingHand.gameObject.SetActive(false);
        }

        //ice target position
        Vector3 iceTargetPos = new Vector3(carbonIce.transform.position.x, 6f, 0);

        //calculate time based on distance between ice and target position
        float animTime = timeCalc.calcTime(carbonIce.gameObject.transform.position, iceTargetPos);

        // Uses InSine easing with a distance-based duration.
        carbonIce.transform.DOMoveY(iceTargetPos.y, animTime, false).SetEase(Ease.InSine);
        StartCoroutine(IceFlyUpDone(animTime + 0.01f));
    }

    /// <summary>
    /// There is no flight tween: the fruit is swapped into the glass after only 0.01 s.
    /// </summary>
    void DoFruitStuff()
    {
        if (selectedFruit != null)
        {
            SpriteRenderer spriteRenderer = selectedFruit.CurrentChild.GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.gameObject.SetActive(false);
            }

            StartCoroutine(FruitFlyDone(selectedFruit, 0.01f));
        }
    }

    /// <summary>
    /// Flies the bottle to a fixed point above the glass; SirupFlyDone starts 0.01 s after that
    /// flight should end.
    /// </summary>
    void DoSirupStuff()
    {
        if (selectedSirup != null)
        {
            SpriteRenderer spriteRenderer = selectedSirup.CurrentChild.GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.gameObject.SetActive(false);
            }

            Vector3 sirupTargetPos = new Vector3(-0.23f, 5.2f, 0);
            float animTime = timeCalc.calcTime(selectedSirup.gameObject.transform.position, sirupTargetPos);

            selectedSirup.transform.DOMove(sirupTargetPos, animTime, false).SetEase(Ease.Linear);
            StartCoroutine(SirupFlyDone(selectedSirup, animTime + 0.01f));
        }
    }

    /// <summary>
    /// Like DoFruitStuff, the straw appears in the glass after 0.01 s with no flight tween.
    /// </summary>
    void DoStrawStuff()
    {
        if (selectedStraw != null)
        {
            SpriteRenderer spriteRenderer = selectedStraw.GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);

            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.gameObject.SetActive(false);
            }

            StartCoroutine(StrawFlyDone(selectedStraw, 0.01f));
        }
    }

    /// <summary>
    /// Moves the ice above the glass, drops it to the surface, then starts the smoke, the cloud
    /// sway and the steam while the ice sinks with a shake. It ends with the good effect and a 5 s
    /// pause before IceDone.
    /// </summary>
    IEnumerator IceFlyUpDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        carbonIceRenderer.color = new Color(carbonIceRenderer.color.r, carbonIceRenderer.color.g, carbonIceRenderer.color.b, 0.5f);
        // The ice is drawn on foreground2 during the drop; ResetGame switches it back to
        // foreground1.
        carbonIceRenderer.sortingLayerName = "foreground2";
        // Only X changes, so the ice jumps sideways to the glass while it is still at y 6.
        carbonIce.transform.position = new Vector3(glass.transform.position.x, carbonIce.transform.position.y, 0);
		
		float animTime = timeCalc.calcTime(carbonIce.transform.position, new Vector3(glass.transform.position.x, waterSurfaceYPos, 0f));
        carbonIce.transform.DOMoveY(waterSurfaceYPos, animTime, false).SetEase(Ease.InSine);
        yield return new WaitForSeconds(animTime+0.01f);

		sManager.Play(fallInWaterFXClip);
        smokeEffect.SetActive(true);
        // Each smoke child starts fully transparent and fades to opaque over 3 s.
        for (int i = 0; i < smokeEffectChilds.Length; i++)
        {
            smokeEffectChilds[i].SetActive(true);
            smokeEffectChildRenderers[i].color = new Color(smokeEffectChildRenderers[i].color.r, smokeEffectChildRenderers[i].color.g, smokeEffectChildRenderers[i].color.b, 0);
            smokeEffectChildRenderers[i].DOFade(1.0f, 3f).SetEase(Ease.InSine);
        }

        isCloudAnimating = true;
        cloudAnimateCoroutine = StartCoroutine(AnimateCloud());

        animTime = timeCalc.calcTime(carbonIce.transform.position, new Vector3(carbonIce.transform.position.x, waterBottomPosition, 0f));
        // Sinking lasts seven times the calculated time for the distance to the bottom.
        animTime *= 7f;
        carbonIce.transform.DOShakeRotation(animTime, 25, 10, 90, true).SetEase(Ease.InSine);
        carbonIce.transform.DOMoveY(waterBottomPosition, animTime, false).SetEase(Ease.InSine);
        steamEffect.SetActive(true);

        yield return new WaitForSeconds(animTime+0.01f);

        sManager.Play(goodFXClip);
        Instantiate(goodEffectPrefab, glass.transform.position, Quaternion.identity);
        yield return new WaitForSeconds(5f);
        IceDone();
    }

    /// <summary>
    /// Sways smoke child 3 between its starting X minus 0.5 and plus 0.5, one 1 s tween per pass,
    /// flipping the sign each time. The start X is read once, so the sway does not drift. It ends
    /// when isCloudAnimating is cleared or the coroutine is stopped.
    /// </summary>
    IEnumerator AnimateCloud()
    {
        float smokePosX = smokeEffectChilds[3].transform.position.x;
        float XModifyAmount = -0.5f;
        while (isCloudAnimating)
        {
            smokeEffectChilds[3].transform.DOMoveX(smokePosX + XModifyAmount, 1f, false).SetEase(Ease.InSine);
            XModifyAmount *= -1;

            yield return new WaitForSeconds(1.001f);
        }
    }

    private void IceDone()
    {
        if (isTutorialOn)
        {
            isTutorialOn = false;
        }
        

        // asked reaches 4 only in the last round, so the game ends after four completed rounds.
        if (asked >= 4)
        {
            EndGame();
        }
        else
        {            
            ResetGame();
            putQ();
        }
    }

    /// <summary>
    /// Kills tweens first so none still running overwrites the restored state. It then hides the
    /// smoke and steam, restores the straws, the fruit, the empty glass and the ice, and resets the
    /// syrup and fruit randomizers. The straw randomizer is reset only in putQ, once it runs out.
    /// </summary>
    private void ResetGame()
    {
        DOTween.KillAll();

        if (isCloudAnimating)
        {
            isCloudAnimating = false;

            if (cloudAnimateCoroutine != null)
            {
                StopCoroutine(cloudAnimateCoroutine);
                cloudAnimateCoroutine = null;
            }
        }
        
        smokeEffect.SetActive(false);
        // Puts the swaying smoke child back at x 1 for the next round.
        smokeEffectChilds[3].transform.position = new Vector3(1f, smokeEffectChilds[3].transform.position.y, 0);

        foreach (GameObject obj in smokeEffectChilds)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in straws)
        {
            if (obj.activeSelf == false)
            {
                obj.SetActive(true);
            }
        }
        
        glassStraw.gameObject.SetActive(false);

        if (selectedFruit != null)
        {
            selectedFruit.transform.gameObject.SetActive(true);
            glassFruit.gameObject.SetActive(false);
        }

        glass.setCurrentChildIndex(0);

        steamEffect.SetActive(false);
        carbonIceRenderer.color = new Color(carbonIceRenderer.color.r, carbonIceRenderer.color.g, carbonIceRenderer.color.b, 1.0f);
        carbonIceRenderer.sortingLayerName = "foreground1";
        carbonIce.transform.position = iceInitialPosition;

        rndSirup.randomRule.Reset();
        rndFruit.randomRule.Reset();
    }

    /// <summary>
    /// Starts a round: shuffles which child each bottle and fruit shows and dims fruits in round 1
    /// and straws in rounds 1 and 2. It draws the correct items, plays the syrup prompt and only
    /// then opens input.
    /// </summary>
    private void putQ()
    {
        asked++;
        step = 0;

        foreach (ObjectSequence obj in sirups)
        {
            obj.setCurrentChildIndex(rndSirup.getRandom());
        }

        foreach (ObjectSequence obj in fruits)
        {
            obj.setCurrentChildIndex(rndFruit.getRandom());
            SpriteRenderer spriteRenderer = obj.CurrentChild.GetComponent<SpriteRenderer>();
            if (asked < 2)
            {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0.5f);
            }
            else
            {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);
            }
        }

        foreach (GameObject obj in straws)
        {
            SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
            if (asked < 3)
            {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0.5f);
            }
            else
            {
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1.0f);
            }
        }

        // Redraws until the chosen bottle shows a different syrup than last round, so the same
        // syrup is never asked twice in a row.
        do
        {
            goodSirupIndex = Random.Range(0, sirups.Length);
        } while (sirups[goodSirupIndex].CurrentChildIndex == lastSirup);
        lastSirup = (int)sirups[goodSirupIndex].CurrentChildIndex;

        do
        {
            goodFruitIndex = Random.Range(0, fruits.Length);
        } while (fruits[goodFruitIndex].CurrentChildIndex == lastFruit);
        lastFruit = (int)fruits[goodFruitIndex].CurrentChildIndex;

        // The straw rule is reset when it reports no numbers left, and the draw repeats while it
        // equals last round's straw.
        do
        {
            if (!rndStraw.randomRule.hasNumbersLeft())
            {
                rndStraw.randomRule.Reset();
            }
            goodStrawIndex = rndStraw.getRandom();
        } while (goodStrawIndex == lastStraw);
        lastStraw = goodStrawIndex;

		Debug.Log("Sirup to use: " + sirups[goodSirupIndex].CurrentChild.name);
		StopAllSpeechSounds();

        reListenSoundSirup = sManager.Play(speechSirupFXClip[sirups[goodSirupIndex].CurrentChildIndex]);

        if (isTutorialOn)
        {
            helpingHand.StartClickAnimation(sirups[goodSirupIndex].transform.position);
        }

        // Input opens only after everything above is set, so no click can land on a half-prepared
        // round.
        canClick = true;
        canSirupClick = true;
    }
}
