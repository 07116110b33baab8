/*
 * Runs a multi-round making game: each round the player clicks the sugar box, the machine, the
 * strawberry box and the machine again, then the stick holder, and finally drags the stick between
 * two arrows over the machine. Each stage is gated by its own can*Click flag and by the shared
 * step counter. DOTween tweens and coroutines chain the animations, and the next stage's flag is
 * raised only in the completion callback. putQ resets per-round state, Update moves the stick and
 * counts strokes, and CandyDone either starts the next round or ends with die(1) after the candy
 * at index 0. A tutorial hand guides only the first round and is destroyed when that round's
 * strokes are done.
 */
using System.Collections;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;

public class MakeSugarCandy : MainGameScript
{
    /// <summary>
    /// Starts true so the first round can begin at the sugar box; CandyDone sets it back to true
    /// for each later round.
    /// </summary>
    public bool canSugarClick = true;
    /// <summary>
    /// Number of alternating strokes (left arrow, right arrow, left...) needed to finish one candy;
    /// Update counts them in stickMoveToMakeSugarCount.
    /// </summary>
    public int stickMoveToMakeSugar = 2;
    /// <summary>
    /// Passed to TimeCalculator; the tween durations below come from distances through
    /// timeCalc.calcTime rather than fixed times.
    /// </summary>
    public float timeCalcSpeed = 0.1f;

    /// <summary>
    /// Lower and upper world-y bounds, both inclusive, that the cursor must lie between for a
    /// stroke to count in Update.
    /// </summary>
    public float sugarShakeYUp = 3f;
    public float sugarShakeYDown = 4.2f;

    /// <summary>
    /// Duration in seconds of the tween that scales the sugar on the stick up to full size.
    /// </summary>
    public float candyGrowSpeed = 3f;
    
    /// <summary>
    /// Z angle the boxes tilt to at boxFlyPosition; both are rotated back to zero afterwards.
    /// </summary>
    public float boxRotateZAngle = 115f;

    /// <summary>
    /// Cleared in FinishAnimations after the first candy, so every helpingHand call below is
    /// guarded by it and never reaches the destroyed hand.
    /// </summary>
    private bool isTutorialOn = true;

    public AudioClip goodFX;
    public AudioClip machineFX;
    public AudioClip clickFX;
    
    
    public ParticleSystemCleaner goodEffectPrefab;
    public HelpingHandController helpingHand;

    /// <summary>
    /// arrows[0] is the left stroke target and arrows[1] the right one; Update also clamps the
    /// stick between them.
    /// </summary>
    public GameObject[] arrows;
    public GameObject sugarBox;
    public GameObject sugarEffect;
    public GameObject strawberryBox;
    public Transform straberryParticlePosition;

    public GameObject stickHolder;

    /// <summary>
    /// sticks, finalSugarCandies and finalSugarCandiesRenderers are all indexed by
    /// finalSugarCandyIndex, so the three arrays must be parallel.
    /// </summary>
    public GameObject[] sticks;
    public GameObject[] finalSugarCandies;
    public SpriteRenderer[] finalSugarCandiesRenderers;

    public GameObject sugarMachine;
    public SpriteRenderer sugarMachineRenderer;
    public Animator sugarMachineAnimator;

    public GameObject sugarParticlePrefab;
    public GameObject strwberryParticlePrefab;
    public GameObject mainStick;
    public Transform mainStickTransform;
    public Transform mainStickSugarTransform;
    public Transform boxFlyPosition;

    private Randomizer rndSugarParticlePos;

    /// <summary>
    /// Makes the machine animation and the sugar growth tween start only once per round, even
    /// though every stroke calls AnimateMachineAndCandyGrow.
    /// </summary>
    private bool isMachineAnimationStarted;
    private bool canMainStickShakeOverMachine = false;
    private bool isHelpingHandSugarMachineMoving;
    private bool isStickOnMouse;

    public bool canClick;
    public bool canStrawberryClick;
    public bool canStickHolderClick;
    public bool canSugarMachineClick;
    public bool canFinalCandyClick;

    private int stickMoveToMakeSugarCount;
    /// <summary>
    /// Kept so Update can stop the arrow-to-arrow hand loop once the strokes are done.
    /// </summary>
    private Coroutine MovingHandOnHeadCoroutine;
    private TimeCalculator timeCalc;
   
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip machineFXClip;
    private SoundClip clickFXClip;
    /// <summary>
    /// Set on the first stroke of a round and cleared in putQ, so the machine sound starts once per
    /// round and FinishAnimations can stop it.
    /// </summary>
    private AudibleSound sugarMachineSound;
    /// <summary>
    /// Counts box clicks within a round: 1 after the sugar box, 2 after the strawberry box;
    /// SugarMachineClicked uses it to choose which box to pour.
    /// </summary>
    private int step=0;
    /// <summary>
    /// Starts at the last candy and counts down in CandyDone; going below zero ends the game.
    /// </summary>
    private int finalSugarCandyIndex;
    private Vector3 sugarBoxInitialPosition;
    private Vector3 strawberryBoxInitialPosition;
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        machineFXClip = sManager.addSound(machineFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        
        // Each listener acts only on MOUSE_UP and only while canClick and its own flag are both
        // set.
        sugarBox.GetOrAddComponent<MouseEventSystem>().MouseEvent += SugarBoxClicked;
        strawberryBox.GetOrAddComponent<MouseEventSystem>().MouseEvent += StrawberryBoxClicked;
        stickHolder.GetOrAddComponent<MouseEventSystem>().MouseEvent += StickHolderClicked;
        sugarMachine.GetOrAddComponent<MouseEventSystem>().MouseEvent += SugarMachineClicked;
        timeCalc = new TimeCalculator(1f, timeCalcSpeed);

        finalSugarCandyIndex = finalSugarCandies.Length - 1;

        // Stored so both boxes can be tweened back to their starting points after pouring.
        sugarBoxInitialPosition = sugarBox.transform.position;
        strawberryBoxInitialPosition = strawberryBox.transform.position;
        putQ();
    }

    private void SugarMachineClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canClick && canSugarMachineClick)
        {
            canSugarMachineClick = false;
            sManager.Play(clickFXClip);
            // The sugar box rises 3 units, flies to boxFlyPosition after the rise, then tilts;
            // each delay is the sum of the earlier durations plus 0.01 s, so the tweens run one
            // after another.
            if (step==1)
            {
                SpriteRenderer sugarSprite = sugarBox.GetComponent<SpriteRenderer>();
                // Undoes the half transparency set when the box was clicked.
                sugarSprite.color = new Color(sugarSprite.color.r, sugarSprite.color.g, sugarSprite.color.b, 1f);
                if (isTutorialOn)
                {
                    helpingHand.StopClickAnimation();
                    helpingHand.gameObject.SetActive(false);
                }
                float moveTime = timeCalc.calcTime(sugarBox.transform.position,new Vector3(sugarBox.transform.position.x,sugarBox.transform.position.y+3,0));
                sugarBox.transform.DOMoveY(sugarBox.transform.position.y+3, moveTime).SetEase(Ease.Linear);

                float moveTime2 = timeCalc.calcTime(sugarBox.transform.position,boxFlyPosition.position);
                sugarBox.transform.DOMove(boxFlyPosition.position, moveTime2).SetDelay(moveTime+0.01f).SetEase(Ease.Linear);
                sugarBox.transform.DORotate(new Vector3(0,0,boxRotateZAngle), 0.5f).SetDelay(moveTime2 + moveTime + 0.01f).SetEase(Ease.Linear);
                // Waits for the rise, the flight and the 0.5 s tilt plus margins; e.g. moveTime
                // 0.3 and moveTime2 0.8 give 0.3 + 0.8 + 0.52 = 1.62 s.
                StartCoroutine(SugarBoxFlyDone(moveTime2+moveTime+0.52f));
            }
            else if(step==2)
            {
                // The strawberry box skips the rise: it flies straight to boxFlyPosition and tilts
                // on arrival.
                SpriteRenderer sugarSprite = strawberryBox.GetComponent<SpriteRenderer>();
                sugarSprite.color = new Color(sugarSprite.color.r, sugarSprite.color.g, sugarSprite.color.b, 1f);
                if (isTutorialOn)
                {
                    helpingHand.StopClickAnimation();
                    helpingHand.gameObject.SetActive(false);
                }
                float moveTime2 = timeCalc.calcTime(strawberryBox.transform.position, boxFlyPosition.position);
                strawberryBox.transform.DOMove(boxFlyPosition.position, moveTime2).SetEase(Ease.Linear);
                strawberryBox.transform.DORotate(new Vector3(0, 0, boxRotateZAngle), 0.5f).SetDelay(moveTime2 ).SetEase(Ease.Linear);
                // 0.51 covers the 0.5 s tilt plus a margin; StrawberryBoxFlyDone reuses this same
                // value as the return duration.
                StartCoroutine(StrawberryBoxFlyDone(moveTime2+0.51f));
            }
        }
    }

    private void StickHolderClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canClick && canStickHolderClick)
        {
            canStickHolderClick = false;
            sManager.Play(clickFXClip);
            // From here Update makes the stick follow the cursor and counts strokes over the
            // machine.
            isStickOnMouse = true;
            canMainStickShakeOverMachine = true;
            mainStick.SetActive(true);
            // Hides the holder's stick for the current candy while mainStick is shown in its
            // place.
            sticks[finalSugarCandyIndex].SetActive(false);
            sugarMachineRenderer.enabled = true;
           
            if (isTutorialOn)
            {
                foreach (GameObject arrow in arrows)
                {
                    arrow.SetActive(true);
                }

                helpingHand.StopClickAnimation();
                // Points at the right arrow first; after one hand cycle, HelpingHandMove
                // alternates between both arrows.
                helpingHand.StartClickAnimation(arrows[1].transform.position);
                MovingHandOnHeadCoroutine =StartCoroutine(HelpingHandMove(helpingHand.dTime));
            }
        }
    }

    private void StrawberryBoxClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canClick && canStrawberryClick)
        {
            canStrawberryClick = false;
            sManager.Play(clickFXClip);
            // Both box handlers enable the machine click and advance step, which tells the machine
            // which box to pour.
            canSugarMachineClick = true;
            step++;
            SpriteRenderer sugarSprite = target.GetComponent<SpriteRenderer>();
            // Half transparency marks the box as chosen until the machine is clicked.
            sugarSprite.color = new Color(sugarSprite.color.r, sugarSprite.color.g, sugarSprite.color.b,0.5f);
            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(sugarMachine.transform.position);
            }
        }
    }

    private IEnumerator StrawberryBoxFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Drops four particles 0.2 s apart to y = -4.5; each fall takes twice the calculated time,
        // and each particle is destroyed when its own tween completes.
        for (int i = 0; i < 4; i++)
        {
            GameObject strawberryParticle = Instantiate(strwberryParticlePrefab, straberryParticlePosition.position, Quaternion.identity);
           float moveTime = timeCalc.calcTime(strawberryParticle.transform.position,new Vector3(strawberryParticle.transform.position.x, -4.5f, 0));
            strawberryParticle.transform.DOMoveY(-4.5f, moveTime*2).SetEase(Ease.Linear).OnComplete(()=> { DestroyParticle(strawberryParticle);});
            yield return new WaitForSeconds(.2f);
        }

        strawberryBox.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.Linear);
        // Returns to the start over waitTime, the same time the fly-out and tilt took, and only
        // then unlocks the stick holder.
        strawberryBox.transform.DOMove(strawberryBoxInitialPosition, waitTime).SetEase(Ease.Linear).OnComplete(StrawberryBoxDone);
      
    }

    private void StrawberryBoxDone()
    {
        // Hides the effect that SugarBoxFlyDone showed, now that both ingredients have been
        // poured.
        sugarEffect.SetActive(false);
        canStickHolderClick = true;
        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(stickHolder.transform.position);
        }
    }
    private void SugarBoxClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canClick && canSugarClick)
        {
            canSugarClick = false;
            sManager.Play(clickFXClip);
            canSugarMachineClick = true;
            step++;
            SpriteRenderer sugarSprite = target.GetComponent<SpriteRenderer>();
            sugarSprite.color = new Color(sugarSprite.color.r, sugarSprite.color.g, sugarSprite.color.b,0.5f);
            if (isTutorialOn)
            {
                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(sugarMachine.transform.position);
            }
        }
    }

    private IEnumerator SugarBoxFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
        sugarEffect.SetActive(true);
        // Pours for 2 s with sugarEffect visible, then reverses the outbound path: first back to 3
        // units above the start, then down to the start.
        yield return new WaitForSeconds(2);
        sugarBox.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.Linear);
        Vector3 sugarBoxPosFly = new Vector3(sugarBoxInitialPosition.x,sugarBoxInitialPosition.y+3,0);
        float moveTime = timeCalc.calcTime(sugarBox.transform.position, sugarBoxPosFly);
        sugarBox.transform.DOMove(sugarBoxPosFly, moveTime).SetEase(Ease.Linear);
        // The descent is timed by the coroutine, so its distance is measured from where the box
        // actually is after the first move.
        yield return new WaitForSeconds(moveTime+0.01f);
        moveTime = timeCalc.calcTime(sugarBox.transform.position, sugarBoxInitialPosition);
        sugarBox.transform.DOMove(sugarBoxInitialPosition, moveTime).SetEase(Ease.Linear).OnComplete(SugarBoxDone);
    }

    private void SugarBoxDone()
    {
        // The strawberry box becomes clickable only here, which keeps the ingredients in order.
        canStrawberryClick = true;
        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(strawberryBox.transform.position);
        }
    }

    private void DestroyParticle(GameObject sParticle)
    {
        Destroy(sParticle) ;
    }


    private void putQ()
    {
        // Per-round reset: the stroke count returns to zero and step returns to 0 so the sugar box
        // is again the first stage; canClick is raised last.
        sugarMachineSound = null;
        stickMoveToMakeSugarCount = 0;

        step = 0;
        if (isTutorialOn)
        {
            helpingHand.StartClickAnimation(sugarBox.transform.position);
        }

        canClick = true;
    }

    private IEnumerator HelpingHandMove(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isHelpingHandSugarMachineMoving = true;
        int arrowIndex = 0;
        // Changes the hand's speed setting to 0.1 for the motion between the arrows.
        helpingHand.UpdateTimeCalcSpeed(0.1f);
        // Runs until Update clears the flag or stops the coroutine; each pass points at one arrow,
        // waits one hand cycle and then switches to the other arrow.
        while (isHelpingHandSugarMachineMoving)
        {
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(arrows[arrowIndex].transform.position);
            yield return new WaitForSeconds(helpingHand.dTime);
            arrowIndex = arrowIndex == 0 ? 1 : 0;
        }
    }

    private void Update()
    {
        // Reads the cursor in world space every frame; both blocks below use this same, possibly
        // clamped, value.
        Vector3 mousePos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
        if (isStickOnMouse)
        {
            // Keeps the stick between the arrows: x at least arrows[0].x + 1.72 and at most
            // arrows[1].x - 1.95, and y at most -2.5.
            if (mousePos.x<arrows[0].transform.position.x+1.72f)
            {
                mousePos = new Vector3(arrows[0].transform.position.x + 1.72f, mousePos.y, 0);
            }
            if (mousePos.x>arrows[1].transform.position.x-1.95f)
            {
                mousePos =  new Vector3(arrows[1].transform.position.x - 1.95f, mousePos.y, 0);
            }
            mousePos.z = 0f;
            if (mousePos.y > -2.5f)
            {
                mousePos.y = -2.5f;
            }
            mainStickTransform.position = mousePos;
        }
        if (canMainStickShakeOverMachine)
        {
            if (stickMoveToMakeSugarCount < stickMoveToMakeSugar)
            {
                if (mousePos.y >= sugarShakeYUp && mousePos.y <= sugarShakeYDown)
                {
                    // Even counts wait for a move to the left arrow and odd counts for a move to
                    // the right; with the default of 2 strokes that is left, then right.
                    int index = stickMoveToMakeSugarCount % 2;
                    if (index == 0)
                    {
                        // With the clamp above, this holds only for x between arrows[0].x + 1.72
                        // and arrows[0].x + 2.
                        if (mousePos.x -2 <= arrows[index].transform.position.x)
                        {
                            if (sugarMachineSound == null)
                            {
                                sugarMachineSound = sManager.Play(machineFXClip);
                            }
                            stickMoveToMakeSugarCount++;
                            AnimateMachineAndCandyGrow();
                        }
                    }
                    else
                    {
                        // With the clamp above, this holds only for x between arrows[1].x - 2 and
                        // arrows[1].x - 1.95.
                        if (mousePos.x + 2>= arrows[index].transform.position.x)
                        {
                            if (sugarMachineSound == null)
                            {
                                sugarMachineSound = sManager.Play(machineFXClip);
                            }
                            stickMoveToMakeSugarCount++;
                            AnimateMachineAndCandyGrow();
                        }
                    }

                    // Both isStickOnMouse and canMainStickShakeOverMachine are cleared before
                    // FinishAnimations, so Update stops moving the stick while it tweens to the
                    // candy.
                    if (stickMoveToMakeSugarCount>=stickMoveToMakeSugar)
                    {
                        isStickOnMouse = false;
                        isHelpingHandSugarMachineMoving = false;
                        if (MovingHandOnHeadCoroutine!=null)
                        {
                            StopCoroutine(MovingHandOnHeadCoroutine);
                            MovingHandOnHeadCoroutine = null;
                            helpingHand.StopClickAnimation();   
                        }
                        canMainStickShakeOverMachine = false;
                        if (isTutorialOn)
                        {
                            foreach (GameObject arrow in arrows)
                            {
                                arrow.SetActive(false);
                            }
                            helpingHand.StopClickAnimation();
                        }
                        FinishAnimations();
                    }
                }
            }
        }
    }

    private void AnimateMachineAndCandyGrow()
    {
        if (!isMachineAnimationStarted)
        {
            isMachineAnimationStarted = true;
            sugarMachineAnimator.Play("moving_vata", 0);
            // Grows to Vector3.one over candyGrowSpeed seconds; CandyDone resets the scale to zero
            // so each later round grows from nothing.
            mainStickSugarTransform.DOScale(Vector3.one, candyGrowSpeed).SetEase(Ease.Linear);
        }
    }

    private void FinishAnimations()
    {
        sugarMachineRenderer.enabled = false;
        isMachineAnimationStarted = false;
        sugarMachineAnimator.Play("idle_vata", 0);
        // Kills the growth tween and snaps to full size, so finishing the strokes before
        // candyGrowSpeed elapses still yields a full candy.
        mainStickSugarTransform.DOKill();
        mainStickSugarTransform.localScale = Vector3.one;
        if (sugarMachineSound != null)
        {
            sugarMachineSound.Stop();
        }
        if (isTutorialOn)
        {
            // The tutorial ends after the first candy; the hand object is destroyed, not just
            // hidden.
            isTutorialOn = false;
            helpingHand.StopClickAnimation();
            Destroy(helpingHand.gameObject);   
        }

        
        // The stick moves vertically to the target candy's height, tilts to zero 0.01 s later,
        // then moves horizontally once the 0.5 s tilt is over (delay moveTime + 0.52); CandyDone
        // runs on arrival.
        float moveTime = timeCalc.calcTime(mainStickTransform.position, new Vector3(mainStickTransform.position.x,finalSugarCandies[finalSugarCandyIndex].transform.position.y ,0));
        mainStickTransform.DOMoveY(finalSugarCandies[finalSugarCandyIndex].transform.position.y, moveTime).SetEase(Ease.Linear);
        mainStickTransform.DORotate(Vector3.zero, 0.5f).SetDelay(moveTime+0.01f).SetEase(Ease.Linear);
        // Measured from the current position to the candy's x at the current y, so this is the
        // horizontal distance only.
        float moveTime2 = timeCalc.calcTime(mainStickTransform.position, new Vector3(finalSugarCandies[finalSugarCandyIndex].transform.position.x,mainStickTransform.position.y,0));
        mainStickTransform.DOMoveX(finalSugarCandies[finalSugarCandyIndex].transform.position.x, moveTime2).SetDelay(moveTime+0.52f).SetEase(Ease.Linear).OnComplete(CandyDone);
    }

    private void CandyDone()
    {
        // Blocks clicks until putQ raises canClick again, or for good once the game ends.
        canClick = false;
        Debug.Log("CANDY DONE");
        sManager.Play(goodFXClip);
        finalSugarCandiesRenderers[finalSugarCandyIndex].enabled = true;
        mainStick.SetActive(false);
        mainStickSugarTransform.localScale = Vector3.zero;
        // Rotate is relative, so this adds -180 degrees about z to the stick's current rotation.
        mainStickTransform.Rotate(new Vector3(0,0,-180));
        Instantiate(goodEffectPrefab, finalSugarCandies[finalSugarCandyIndex].transform.position, Quaternion.identity);
        // E.g. with three candies the index goes 2, 1, 0, and the third completion makes it -1,
        // which ends the game.
        finalSugarCandyIndex--;
        if (finalSugarCandyIndex < 0)
        {
            Debug.Log("END GAME GOOD");
            die(1);
            return;
        }
        // Reopens the sugar box for the next round; putQ then resets step and the stroke count.
        canSugarClick = true;
        sugarMachineRenderer.enabled = false;
        putQ();
    }
}
