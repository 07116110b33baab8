/*
 * Runs a click-driven demonstration: water is poured into a glass, an egg is dropped in and sinks,
 * and the egg is lifted back out. Then three spoonfuls of salt are added and stirred in by
 * dragging a stick, and the egg is dropped again. Each mouse handler acts only when canClick and
 * its own can...Click flag are set, and clears its flag at once. The coroutine or tween callback
 * that finishes the resulting animation sets the flag for the next object, so the stages run in a
 * fixed order. The step counter and eggMovePart decide what a glass or egg click does. With the
 * tutorial on, the helping hand is moved to each next target, and the run ends with a win effect
 * and die(1).
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/**
 * Class name : EggInSaltedWater.
 * Targets    : Using objects to make water salt and put the egg in more dense water than egg's density.
 * F          : In oder to increase water density, we put some salts and increase it.
 *            : As you know egg's density is more than fresh water's density. but when we put some salts in water, water 
 *            : density is increased and its density became greater than egg's density. so by putting the egg in salty water
 *            : we can prove it.
 */
public class EggInSaltedWater : MainGameScript
{
    public AudioClip goodFX;//Game win sound example.
    public AudioClip waterFX;//Water sound example.
    public AudioClip fallInWaterFX;
    public AudioClip stickFX;
    public AudioClip clickFX;

    public ParticleSystemCleaner goodEffectPrefab;//Game win particle effects.

    /// <summary>
    /// When true, the tutorial branches move the helping hand to whichever object must be clicked
    /// next and show the stirring arrows.
    /// </summary>
    private bool isTutorialOn = true;//True: a helping hand help the student for a proper scene play..
    public HelpingHandController helpingHand;

    public GameObject[] arrows;
    public ObjectSequence bottle;
    public GameObject glass;
    public Animator glassAnimator;
    public GameObject stick;
    public GameObject egg;
    public SpriteRenderer eggRenderer;
    public GameObject eggInitialPosition;
    public GameObject spoon;
    public GameObject saltBox;
    public GameObject salt;
    public SpriteRenderer spoonRenderer;
    public GameObject saltPrefab;
    public GameObject water;
    public Animator waterAnimator;
    public Transform spoonFirstMovePosition;
    public Transform[] saltInWaterPositions;

    /// <summary>
    /// Master gate checked by every mouse handler together with that handler's own flag; putQ turns
    /// it on.
    /// </summary>
    public bool canClick;

    /// <summary>
    /// Y level where the egg and each salt first meet the water before sinking. It is raised by 0.7
    /// after each egg dip, so the later drops and the final rise use the higher level.
    /// </summary>
    public float eggSurfaceWaterPosition;
    private bool canStickShake = false;
    private bool isStickOnMouse = false;
    /// <summary>
    /// Stir strokes counted so far. An even count waits for a stroke toward the left arrow, an odd
    /// count for one toward the right arrow.
    /// </summary>
    private int stickMoveToDissolveCount;
    private Coroutine MovingHandOnGlassCoroutine;

    private TimeCalculator timeCalc;
    /// <summary>
    /// Progress counter that chooses what a glass click does. It is 1 after the bottle click (pour
    /// water), 2 and 6 after the egg clicks (drop the egg), and 3 to 5 after each salt box click
    /// (add a spoonful). Lifting the egg out and stirring leave it unchanged.
    /// </summary>
    private int step;
    private float bottleInitialPositionY;
    private Vector3 spoonInitialPosition;
    private Vector3 stickInitialPosition;
    private List<GameObject> saltsInWater;
    /// <summary>
    /// Slot in saltInWaterPositions for the next spoonful; the three spoonfuls use indices 0, 1 and
    /// 2.
    /// </summary>
    private int saltInWaterIndex;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip waterFXClip;
    private SoundClip fallInWaterFXClip;
    private SoundClip stickFXClip;
    private SoundClip clickFXClip;

    public bool canBottleClick = true;
    public float saltShakeYUp = 3f;
    public float saltShakeYDown = 4.2f;
    public float spoonRotateZAngle = 115f;
    public float waterFlowTime = 1.07f;
    public float eggBottomWaterPosition = -1f;
    /// <summary>
    /// Which egg action comes next: 1 is the first drop into plain water, 2 is lifting it back to
    /// its original place, and 3 is the final drop into salted water.
    /// </summary>
    private int eggMovePart = 1;

    private void Start()
    {
        SoundManager.reset();

        // Every clip is registered on the SFX channel once here, and the handles are reused by
        // each Play call.
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        waterFXClip = sManager.addSound(waterFX, "SFX");
        fallInWaterFXClip = sManager.addSound(fallInWaterFX, "SFX");
        stickFXClip = sManager.addSound(stickFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        bottle.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += bottleClicked;
        glass.GetOrAddComponent<MouseEventSystem>().MouseEvent += glassClicked;
        stick.GetOrAddComponent<MouseEventSystem>().MouseEvent += stickClicked;
        egg.GetOrAddComponent<MouseEventSystem>().MouseEvent += eggClicked;
        saltBox.GetOrAddComponent<MouseEventSystem>().MouseEvent += saltBoxClicked;
        eggInitialPosition.GetOrAddComponent<MouseEventSystem>().MouseEvent += eggOriginalPositionClicked;

        timeCalc = new TimeCalculator(1, timeCalcSpeed);

        // Start positions are stored so the bottle, spoon and stick can be sent back after their
        // animations.
        bottleInitialPositionY = bottle.transform.position.y;
        spoonInitialPosition = spoon.transform.position;
        stickInitialPosition = stick.transform.position;
        putQ();
    }

    /**
     * clicking on the egg's original place lifts the egg out of the glass and puts it back there.
     */
    private void eggOriginalPositionClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canEggPlaceClick)
            {
                canEggPlaceClick = false;
                sManager.Play(clickFXClip);
                // The salt box stays disabled while the egg is being carried back; EggDone2
                // enables it again.
                canSaltBoxClick = false;

                if (isTutorialOn)
                {
                    helpingHand.StopClickAnimation();
                    helpingHand.gameObject.SetActive(false);
                }

                // The egg first rises to y 4.3 above the glass, keeping the glass's x. EggFlyDone2
                // then carries it home, and the extra 0.01 s lets the rise finish first.
                Vector3 endPosition = new Vector3(glass.transform.position.x, 4.3f, 0.0f);
                float time = timeCalc.calcTime(egg.transform.position, endPosition);
                egg.transform.DOMove(endPosition, time).SetEase(Ease.Linear);
                StartCoroutine(EggFlyDone2(time + 0.01f));
            }
        }
    }

    /**
     * clicking on the bottle selects it, then the glass becomes clickable.
     */
    private void bottleClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canBottleClick)
            {
                canBottleClick = false;
                sManager.Play(clickFXClip);
                canGlassClick = true;
                // step becomes 1, which the next glass click reads as the pour stage.
                step++;
                var bottleRenderer = target.CurrentChild.GetComponent<SpriteRenderer>();
                // Half alpha marks the bottle as selected; the glass click restores full alpha
                // before it moves.
                bottleRenderer.color = new Color(bottleRenderer.color.r, bottleRenderer.color.g, bottleRenderer.color.b, 0.5f);

                if (isTutorialOn)
                {
                    helpingHand.StopClickAnimation();
                    helpingHand.StartClickAnimation(new Vector3(glass.transform.position.x, 0.0f, 0.0f));
                }
            }
        }
    }

    /**
     * pour water from the bottle into the glass, then move the bottle back.
     */
    private IEnumerator BottleFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        sManager.Play(waterFXClip);
        // Plays the pour animation and waits waterFlowTime for it. It then switches the glass to
        // its full state and the bottle to its second child sprite.
        glassAnimator.Play("toarna_pahar", 0);
        yield return new WaitForSeconds(waterFlowTime);
        glassAnimator.Play("plin_pahar", 0);
        bottle.setCurrentChildIndex(1);
        // The return trip to the stored Y reuses waitTime as its duration; BottleDone runs when it
        // completes.
        bottle.transform.DOMoveY(bottleInitialPositionY, waitTime).SetEase(Ease.Linear).OnComplete(BottleDone);
    }

    private void BottleDone()
    {
        // The first egg click becomes possible only after the pour has finished.
        canEggClick = true;

        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(egg.transform.position);
        }
    }

    /**
     * if we click on glass, one time the bottle moves towards at it. after that we pour some water in glass.
     */
    private void glassClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canGlassClick)
            {
                canGlassClick = false;
                sManager.Play(clickFXClip);
                var tmp = bottle.transform.position;

                // step 1 means only the bottle has been chosen, so this click lifts it and starts
                // the pour.
                if (step == 1)
                {
                    var bottleRenderer = bottle.CurrentChild.GetComponent<SpriteRenderer>();
                    bottleRenderer.color = new Color(bottleRenderer.color.r, bottleRenderer.color.g, bottleRenderer.color.b, 1.0f);
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.gameObject.SetActive(false);
                    }

                    // The bottle rises to y 9.5 at its own x. BottleFlyDone waits the move time
                    // plus 0.01 s before pouring.
                    Vector3 endPosition = new Vector3(bottle.transform.position.x, 9.5f, 0.0f);
                    float time = timeCalc.calcTime(bottle.transform.position, endPosition);
                    bottle.transform.DOMoveY(endPosition.y, time).SetEase(Ease.Linear);
                    StartCoroutine(BottleFlyDone(time + 0.01f));
                }
                else if (step == 2 || step == 6)
                {
                    // At the two drop stages the egg loses its half-alpha selected look and is
                    // drawn on the front layer while it travels over the glass.
                    if (eggMovePart == 1 || eggMovePart == 3)
                    {
                        eggRenderer.color = new Color(eggRenderer.color.r, eggRenderer.color.g, eggRenderer.color.b, 1.0f);
                        eggRenderer.sortingLayerName = "foreground5";
                    }
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.gameObject.SetActive(false);
                    }

                    // The egg first moves to y 4.3 above the glass; EggFlyDone1 then drops it into
                    // the water.
                    Vector3 endPosition = new Vector3(glass.transform.position.x, 4.3f, 0.0f);
                    float time = timeCalc.calcTime(egg.transform.position, endPosition);
                    egg.transform.DOMove(endPosition, time).SetEase(Ease.Linear);
                    StartCoroutine(EggFlyDone1(time + 0.01f));
                }
                else if (step >= 3 && step <= 5)
                {
                    spoonRenderer.color = new Color(spoonRenderer.color.r, spoonRenderer.color.g, spoonRenderer.color.b, 1.0f);
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.gameObject.SetActive(false);
                    }

                    // The spoon travels to spoonFirstMovePosition, and SpoonFlyDone carries on
                    // from there once the move time has passed.
                    float time = timeCalc.calcTime(spoon.transform.position, spoonFirstMovePosition.position);
                    spoon.transform.DOMove(spoonFirstMovePosition.position, time).SetEase(Ease.Linear);
                    StartCoroutine(SpoonFlyDone(time + 0.01f));
                }
            }
        }
    }

    /**
     * the spoon moves over the glass, drops its salt in the water and returns to its place.
     */
    private IEnumerator SpoonFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The spoon slides horizontally to the glass's x at its current height, then tilts to
        // spoonRotateZAngle over 0.5 s to tip out the salt.
        Vector3 endPosition = new Vector3(glass.transform.position.x, spoon.transform.position.y, 0.0f);
        float time = timeCalc.calcTime(spoon.transform.position, endPosition);
        spoon.transform.DOMoveX(endPosition.x, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + 0.001f);

        spoon.transform.DORotate(new Vector3(0.0f, 0.0f, spoonRotateZAngle), 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.51f);

        // A loose salt object is spawned where the spoon's salt sprite sits, and that sprite is
        // hidden. The third spoonful (index 2) gets sorting order 2.
        GameObject newSalt = Instantiate(saltPrefab, salt.transform.position, Quaternion.identity);
        if (saltInWaterIndex == 2)
        {
            newSalt.GetComponent<SpriteRenderer>().sortingOrder = 2;
        }
        // The salt is kept in the list so MeltSaltsInWater can fade and destroy it after stirring.
        saltsInWater.Add(newSalt);
        salt.SetActive(false);

        endPosition = new Vector3(newSalt.transform.position.x, eggSurfaceWaterPosition, 0.0f);
        time = timeCalc.calcTime(newSalt.transform.position, endPosition);
        // Doubling the computed time slows the fall from the spoon to the water level.
        time *= 2;
        newSalt.transform.DOMoveY(endPosition.y, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + 0.001f);

        sManager.Play(fallInWaterFXClip);
        // The water object is shown for about 0.11 s while the splash sound plays.
        water.SetActive(true);
        yield return new WaitForSeconds(0.111f);
        water.SetActive(false);

        time = timeCalc.calcTime(newSalt.transform.position, saltInWaterPositions[saltInWaterIndex].position);
        // Sinking takes four times the computed time while the salt wobbles, and each spoonful
        // settles in its own slot before the index advances.
        time *= 4;
        newSalt.transform.DOShakeRotation(time, 20.0f, 10, 90, true).SetEase(Ease.Linear);
        newSalt.transform.DOMove(saltInWaterPositions[saltInWaterIndex].position, time).SetEase(Ease.Linear);
        saltInWaterIndex++;
        yield return new WaitForSeconds(time + 0.001f);

        // The spoon rotates back, slides back to spoonFirstMovePosition's x, and then returns to
        // its stored start. SpoonDone runs when that last move completes.
        spoon.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.51f);

        time = timeCalc.calcTime(spoon.transform.position, spoonFirstMovePosition.position);
        spoon.transform.DOMoveX(spoonFirstMovePosition.position.x, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + 0.001f);

        time = timeCalc.calcTime(spoon.transform.position, spoonInitialPosition);
        spoon.transform.DOMove(spoonInitialPosition, time).SetEase(Ease.Linear).OnComplete(SpoonDone);
    }

    /**
     * until enough salt is in the water the salt box stays clickable, then the stick becomes clickable.
     */
    private void SpoonDone()
    {
        // At step 3 or 4 another spoonful is still needed, so the salt sprite reappears and the
        // salt box is enabled. At step 5, the third spoonful, the stick is enabled instead.
        if (step < 5)
        {
            salt.SetActive(true);
            canSaltBoxClick = true;

            if (isTutorialOn)
            {
                helpingHand.gameObject.SetActive(true);
                helpingHand.StartClickAnimation(saltBox.transform.position);
            }
        }
        else
        {
            canStickClick = true;

            if (isTutorialOn)
            {
                helpingHand.gameObject.SetActive(true);
                helpingHand.StartClickAnimation(stick.transform.position);
            }
        }
    }

    /**
     * put egg in glass.
     */
    private IEnumerator EggFlyDone1(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // While the egg is inside the glass it is drawn on a lower layer. It drops to the surface
        // level 0.13 to the right of where it hovered, taking twice the computed time.
        eggRenderer.sortingLayerName = "foreground2";
        Vector3 endPosition = new Vector3(egg.transform.position.x + 0.13f, eggSurfaceWaterPosition, 0.0f);
        float time = timeCalc.calcTime(egg.transform.position, endPosition);
        time *= 2;
        egg.transform.DOMove(endPosition, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + 0.001f);

        sManager.Play(fallInWaterFXClip);
        water.SetActive(true);
        yield return new WaitForSeconds(0.111f);
        water.SetActive(false);
        glassAnimator.Play("ou_pahar", 0);
        Vector3 newWaterPosition;
        // The first dip sinks to eggBottomWaterPosition, while the salted dip stops 1.5 higher.
        // With the default of -1, that is y -1 versus y 0.5.
        if (eggMovePart == 1) newWaterPosition = new Vector3(egg.transform.position.x, eggBottomWaterPosition, 0.0f);
        else newWaterPosition = new Vector3(egg.transform.position.x, eggBottomWaterPosition + 1.5f, 0.0f);
        time = timeCalc.calcTime(egg.transform.position, newWaterPosition);
        // Sinking takes five times the computed time, with a rotation wobble during the descent.
        time *= 5;
        egg.transform.DOShakeRotation(time, 25.0f, 10, 90, true).SetEase(Ease.Linear);
        egg.transform.DOMoveY(newWaterPosition.y, time).SetEase(Ease.Linear);
        glassAnimator.Play("sta_ou_pahar", 0);

        // The surface level rises by 0.7 and the water object by 0.6, so the next drop and the
        // final rise use the higher water line.
        eggSurfaceWaterPosition += 0.7f;
        water.transform.position = new Vector3(water.transform.position.x, water.transform.position.y + 0.6f, 0.0f);
        // Part 1 waits an extra second and hands over to EggDone1, while part 3 ends the run
        // through FinishAnimations.
        if (eggMovePart == 1)
        {
            yield return new WaitForSeconds(time + 1.001f);
            EggDone1();
        }
        else
        if (eggMovePart == 3)
        {
            yield return new WaitForSeconds(time + 0.301f);
            FinishAnimations();
        }
    }

    private void EggDone1()
    {
        // The egg is shown half transparent on another layer. canEggClick lets the next egg click
        // start lifting it out, and eggMovePart becomes 2.
        eggRenderer.color = new Color(eggRenderer.color.r, eggRenderer.color.g, eggRenderer.color.b, 0.5f);
        eggRenderer.sortingLayerName = "foreground4";
        //make egg clickable again, because of trick
        canEggClick = true;
        eggMovePart++;

        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(egg.transform.position);
        }
    }
    /**
     * we take the egg out of the water and put it back to its original position.
     */
    private IEnumerator EggFlyDone2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The egg gets full alpha and the front layer, and the glass returns to the same full
        // state as after pouring. The egg then moves home at twice the computed time.
        eggRenderer.color = new Color(eggRenderer.color.r, eggRenderer.color.g, eggRenderer.color.b, 1.0f);
        eggRenderer.sortingLayerName = "foreground5";
        glassAnimator.Play("plin_pahar", 0);
        Vector3 endPosition = eggInitialPosition.transform.position;
        float time = timeCalc.calcTime(egg.transform.position, endPosition);
        time *= 2;
        egg.transform.DOMove(endPosition, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + 0.001f);

        EggDone2();
    }
    /**
     * make salt box clickable, because we need to put salt in the water.
     */
    private void EggDone2()
    {
        // The salt box is enabled and eggMovePart becomes 3, so the egg's next click will be the
        // final drop.
        canSaltBoxClick = true;
        eggMovePart++;

        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(saltBox.transform.position);
        }
    }
    
    /**
     * with clicking on egg, the glass or the egg's original place becomes clickable.
     */
    private void eggClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canEggClick)
            {
                canEggClick = false;
                sManager.Play(clickFXClip);
                var targetRenderer = target.GetComponent<SpriteRenderer>();
                targetRenderer.color = new Color(targetRenderer.color.r, targetRenderer.color.g, targetRenderer.color.b, 0.5f);

                // At parts 1 and 3 the glass is enabled and step advances to 2 or 6. At part 2
                // only the egg's original place is enabled and step is left unchanged.
                if (eggMovePart == 1 || eggMovePart == 3)
                {
                    canGlassClick = true;
                    step++;

                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.StartClickAnimation(new Vector3(glass.transform.position.x, 0.0f, 0.0f));
                    }
                }
                else if (eggMovePart == 2)
                {
                    canEggPlaceClick = true;

                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.StartClickAnimation(eggInitialPosition.transform.position);
                    }
                }
            }
        }
    }
    /**
     * when we click on salt box, the spoon is selected and the glass becomes clickable.
     */
    private void saltBoxClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canSaltBoxClick)
            {
                canSaltBoxClick = false;
                sManager.Play(clickFXClip);

                canGlassClick = true;
                // Each salt box click moves step to 3, 4 or 5 and marks the spoon as selected at
                // half alpha. The glass click then runs the spoon sequence.
                step++;
                spoonRenderer.color = new Color(spoonRenderer.color.r, spoonRenderer.color.g, spoonRenderer.color.b, 0.5f);

                if (isTutorialOn)
                {
                    helpingHand.StopClickAnimation();
                    helpingHand.StartClickAnimation(new Vector3(glass.transform.position.x, 0.0f, 0.0f));
                }
            }
        }
    }
    /// <summary>
    /// Each click flag lets its handler act once: the handler clears it immediately, so repeated
    /// clicks cannot restart an animation. The finishing code of the previous stage sets the flag
    /// for the next stage.
    /// </summary>
    public bool canEggClick;
    public bool canSaltBoxClick = false;

    public bool canGlassClick = false;
    public bool canEggPlaceClick = false;

    /**
     * by clicking on stick, stick moves with your number of mouse's moves direction.
     */
    private void stickClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN)
        {
            if (canClick && canStickClick)
            {
                canStickClick = false;
                sManager.Play(clickFXClip);
                // From here Update makes the stick follow the pointer and counts stir strokes. The
                // stick is turned 90 degrees about z while it is held.
                isStickOnMouse = true;
                canStickShake = true;
                stick.transform.Rotate(new Vector3(0, 0, 90.0f));
                if (isTutorialOn)
                {
                    foreach (var item in arrows)
                    {
                        item.SetActive(true);
                    }

                    helpingHand.StopClickAnimation();
                    // The hand starts at the right arrow. HelpingHandMove then alternates it
                    // between the two arrows after helpingHand.dTime.
                    helpingHand.StartClickAnimation(arrows[1].transform.position);
                    MovingHandOnGlassCoroutine = StartCoroutine(HelpingHandMove(helpingHand.dTime));
                }
            }
        }
    }
    public bool canStickClick = false;
    public float timeCalcSpeed = 0.1f;
    /**
     * to have a better demonstration movement, we move helping hand from one arrow to another arrow equaly.
     */
    public bool isHelpingHandOnGlassMoving = false;
    /// <summary>
    /// Loops until Update clears isHelpingHandOnGlassMoving after the last stroke. It points the
    /// hand at arrow 0, then 1, then 0 and so on, waiting dTime between moves.
    /// </summary>
    private IEnumerator HelpingHandMove(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isHelpingHandOnGlassMoving = true;
        int arrowIndex = 0;
        helpingHand.UpdateTimeCalcSpeed(0.1f);
        while (isHelpingHandOnGlassMoving)
        {
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(arrows[arrowIndex].transform.position);
            yield return new WaitForSeconds(helpingHand.dTime);
            arrowIndex = arrowIndex == 0 ? 1 : 0;
        }
    }

    /**
     * after the salt is in the glass, we move the stick in glass and this starts the mix process.
     */
    private void Update()
    {
        // The pointer is converted to world coordinates every frame and used both to place the
        // stick and to count strokes.
        var touch = EduUtils.Common.EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
        if (isStickOnMouse)
        {
            // Inside the stirring band between saltShakeYUp and saltShakeYDown, x is clamped to
            // 1.1 inside each arrow. Outside that band the stick follows the pointer freely.
            if(touch.y >= saltShakeYUp && touch.y <= saltShakeYDown)
            {
                if(touch.x < arrows[0].transform.position.x + 1.1f)
                {
                    touch = new Vector3(arrows[0].transform.position.x + 1.1f, touch.y);
                }
                if (touch.x > arrows[1].transform.position.x - 1.1f)
                {
                    touch = new Vector3(arrows[1].transform.position.x - 1.1f, touch.y);
                }
            }
            // z is zeroed because ScreenToWorldPoint with the raw mouse position gives the camera
            // plane's z.
            touch.z = 0.0f;
            stick.transform.position = touch;

        }
        // Strokes are counted only while stirring is active and the target has not been reached.
        // When the stick is held, the x tested is the clamped one.
        if(canStickShake && stickMoveToDissolveCount < stickMoveToDissolve)
        {
            if(touch.y >= saltShakeYUp && touch.y <= saltShakeYDown)
            {
                // An even count waits for x within 2 of the left arrow and an odd count for x
                // within 2 of the right arrow, so only alternating sweeps count. With arrows at x
                // -2 and 2, clamping keeps x in -0.9..0.9; a stroke counts at x <= 0, and the next
                // one at x >= 0.
                int arrowIndex = stickMoveToDissolveCount % 2;
                if(arrowIndex == 0)
                {
                    if(touch.x - 2.0f <= arrows[arrowIndex].transform.position.x)
                    {
                        stickMoveToDissolveCount++;
                        sManager.Play(stickFXClip);
                    }
                }
                else
                {
                    if(touch.x + 2.0f >= arrows[arrowIndex].transform.position.x)
                    {
                        stickMoveToDissolveCount++;
                        sManager.Play(stickFXClip);
                    }
                }
                // After stickMoveToDissolve strokes (5 by default), the hand loop and the arrows
                // are stopped and the egg is enabled again.
                if(stickMoveToDissolveCount >= stickMoveToDissolve)
                {
                    isHelpingHandOnGlassMoving = false;
                    if (MovingHandOnGlassCoroutine != null)
                    {
                        StopCoroutine(MovingHandOnGlassCoroutine);
                        MovingHandOnGlassCoroutine = null;
                        helpingHand.StopClickAnimation();
                    }
                    canStickShake = false;
                    if (isTutorialOn)
                    {
                        foreach (var item in arrows)
                        {
                            item.SetActive(false);
                        }
                        helpingHand.StopClickAnimation();
                    }
                        
                    ClickEggAgain();
                }
            }
        }
    }

    public int stickMoveToDissolve = 5;
    /**
     * the salt is dissolved, so the stick goes back and the student must click again on egg to put it in water.
     */
    private void ClickEggAgain()
    {
        // The stick is released and reset to its start pose before the salts begin to fade.
        isStickOnMouse = false;
        stick.transform.rotation = Quaternion.identity;
        stick.transform.position = stickInitialPosition;

        StartCoroutine(MeltSaltsInWater());

        canEggClick = true;

        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(egg.transform.position);
        }
    }
    /**
     * fade out the salts in the water and remove them.
     */
    private IEnumerator MeltSaltsInWater()
    {
        // All salts fade together over 2 s, and the 2.1 s wait lets those fades end before the
        // objects are destroyed.
        foreach (var item in saltsInWater)
        {
            item.GetComponent<SpriteRenderer>().DOFade(0.0f, 2.0f).SetEase(Ease.Linear);
        }
        yield return new WaitForSeconds(2.1f);
        foreach (var item in saltsInWater)
        {
            Destroy(item);
        }
    }
    private void FinishAnimations()
    {
        // The hand is removed for good and a win effect appears at the origin. The egg moves to 1
        // unit below the current surface level over eight times the computed time.
        Destroy(helpingHand.gameObject);
        Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity);
        sManager.Play(goodFXClip);

        var endPosition = new Vector3(egg.transform.position.x, eggSurfaceWaterPosition - 1.0f, 0);
        float time = timeCalc.calcTime(egg.transform.position, endPosition);
        time *= 8;
        egg.transform.DOShakeRotation(time, 25.0f, 10, 90, true);
        egg.transform.DOMoveY(eggSurfaceWaterPosition - 1.0f, time).SetEase(Ease.Linear);

        // EndGame runs 3 s after that final move has ended.
        Invoke("EndGame", time + 3.0f);
    }
    private void EndGame()
    {
        Debug.Log("END GAME GOOD");
        canClick = true;
        die(1);
    }
    void putQ()
    {
        // Clears the salt list, the stroke count and step for a fresh run, points the hand at the
        // bottle when the tutorial is on, and enables clicking.
        saltsInWater = new List<GameObject>();
        stickMoveToDissolveCount = 0;
        step = 0;
        if (isTutorialOn)
        {
            helpingHand.StartClickAnimation(bottle.transform.position);
        }
        canClick = true;
    }
}
