/*
 * Plays a static-electricity round: the player picks up a ruler, rubs it back and forth across a
 * height band until a counter fills, then clicks a target to lift the papers, which fall again
 * when a countdown runs out. Start stores the papers' start positions, hooks up the ruler and
 * target clicks, and calls putQ. While carried, the ruler follows the mouse in Update, which
 * counts strokes between two arrows and grows the progress bar. The electrify countdown then
 * shrinks the bar. After the papers fall, CanClick either ends the game after toAsk rounds or
 * re-arms the ruler. Tutorial hints appear only in the first round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Interface;

public class ElectrifyRuler : MainGameScript
{
    [Header("Sound")]
    public AudioClip goodFX;
    public AudioClip brushFX, clickFX;

    public HelpingHandController helpingHand;
    public GameObject ruler;
    public Transform rulerElectrifiedPosition;
    public Transform progressBarTransform;
    public GameObject[] arrows;
    public GameObject afterElectrifyToClick;
    public Transform[] papers;
    public ObjectSequence scientistHead;

    public bool canClick;
    public bool canRulerClick;
    public bool canAbovePapersClick;
    public float rulerHeadMoveSpeed = 0.1f;
    public float rulerMoveSpeed = 1f;
    public float paperAveregeSpeed = 1f;
    public float electrifyDuration = 3f;
    /// <summary>
    /// The number of electrify rounds. asked is raised in putQ and compared in CanClick, so with 4
    /// the game ends when the fourth papers finish falling.
    /// </summary>
    public int toAsk = 4;

    /// <summary>
    /// Strokes needed per round. A stroke counts only when the ruler reaches the arrow whose turn
    /// it is, alternating between arrows 0 and 1.
    /// </summary>
    public int rulerMoveToElectrify = 2;

    private Vector3[] papersInitialPositions;
    private bool isElectrified;
    private bool isRulerOnMouse;
    private bool isHelpingHandHeadMoving;
    /// <summary>
    /// Cleared on the first successful target click, so the helping hand, arrows and delayed target
    /// unlock happen only in round one.
    /// </summary>
    private bool isTutorialOn = true;

    private float currentElectrifyDuration;
    private float progressBarNewScaleX;

    private int rulerMoveToElectrifyCount;

    private int asked = 0;

    private Coroutine MovingHandOnHeadCoroutine;

    private float progressBarIncreaseAmount;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip brushFXClip, clickFXClip;


    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        //sound setup
        goodFXClip = sManager.addSound(goodFX, "SFX");
        brushFXClip = sManager.addSound(brushFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        papersInitialPositions = new Vector3[papers.Length];
        for(int i = 0; i < papersInitialPositions.Length; i++)
        {
            papersInitialPositions[i] = papers[i].position;
        }

        ruler.GetOrAddComponent<MouseEventSystem>().MouseEvent += RullerClicked;
        afterElectrifyToClick.GetOrAddComponent<MouseEventSystem>().MouseEvent += AfterElectrifyToClickClicked;

        // Each stroke adds this to the bar's x scale. With 2 strokes, each one adds 0.5.
        progressBarIncreaseAmount = 1f / rulerMoveToElectrify;

        putQ();
    }

    private void AfterElectrifyToClickClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseUp && canClick && canAbovePapersClick)
        {
            sManager.Play(goodFXClip);

            isRulerOnMouse = false;
            // Carrying stops and the ruler snaps to a fixed spot. AnimatePapersUp then reads the
            // ruler's y from here as the height the papers rise to.
            ruler.transform.position = rulerElectrifiedPosition.position;
            canAbovePapersClick = false;

            if (isTutorialOn)
            {
                isTutorialOn = false;
                helpingHand.StopClickAnimation();
                Destroy(helpingHand.gameObject);
            }

            // Starts the countdown that Update runs down. When it reaches zero, the papers are
            // sent back down.
            currentElectrifyDuration = electrifyDuration;
            isElectrified = true;

            scientistHead.setCurrentChildIndex(2);

            AnimatePapersUp();
        }
    }

    private void RullerClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseUp && canClick && canRulerClick)
        {
            sManager.Play(clickFXClip);
            // The collider is disabled and the handler removed so the carried ruler cannot be
            // clicked again. CanClick restores both for the next round.
            ruler.GetComponent<BoxCollider2D>().enabled = false;
            ruler.GetOrAddComponent<MouseEventSystem>().MouseEvent -= RullerClicked;
            canRulerClick = false;

            isRulerOnMouse = true;

            if (isTutorialOn)
            {
                foreach (GameObject obj in arrows)
                {
                    obj.SetActive(true);
                }

                helpingHand.StopClickAnimation();
                helpingHand.StartClickAnimation(arrows[1].transform.position);

                // Starts the arrow-to-arrow hand animation after one hand cycle. Update stops it
                // once enough strokes are counted.
                MovingHandOnHeadCoroutine = StartCoroutine(HelpingHandMove(helpingHand.dTime));
            }
        }
    }

    IEnumerator HelpingHandMove(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isHelpingHandHeadMoving = true;

        int arrowIndex = 0;

        // Alternates the hand between the two arrows, waiting one hand cycle per position, until
        // Update clears isHelpingHandHeadMoving.
        helpingHand.UpdateTimeCalcSpeed(0.1f);

        while (isHelpingHandHeadMoving)
        {
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(arrows[arrowIndex].transform.position);

            yield return new WaitForSeconds(helpingHand.dTime);

            arrowIndex = arrowIndex == 0 ? 1 : 0;
        }
    }

    private void putQ()
    {
        asked++;

        // The stroke count restarts each round. The bar is not reset here and carries whatever
        // scale the countdown left.
        rulerMoveToElectrifyCount = 0;

        if (isTutorialOn)
        {
            helpingHand.StartClickAnimation(ruler.transform.position);
        }

        canClick = true;
    }

    private void AnimatePapersUp()
    {
        for(int i = 0; i < papers.Length; i++)
        {
            // With an average of 1, each paper gets its own duration between 0.3 and 1.7 seconds,
            // so the papers rise out of step. The same value drives both the shake and the climb.
            float finalValue = Random.Range(paperAveregeSpeed - 0.7f, paperAveregeSpeed + 0.7f);

            papers[i].DOShakeScale(finalValue, 0.5f, 10, 90, true).SetEase(Ease.Linear);
            papers[i].DOMoveY(ruler.transform.position.y, finalValue).SetEase(Ease.Linear);
        }

        isElectrified = true;
    }

    private void AnimatePapersDown()
    {
        float maxWaitTime = 0f;

        for(int i = 0; i < papers.Length; i++)
        {
            // The lower bound here is −0.5 rather than −0.7, so falls take 0.5 to 1.7 seconds with
            // an average of 1. The longest one is kept so the follow-up waits for the last paper
            // to land.
            float finalValue = Random.Range(paperAveregeSpeed - 0.5f, paperAveregeSpeed + 0.7f);

            if(finalValue > maxWaitTime)
            {
                maxWaitTime = finalValue;
            }

            papers[i].DOShakeScale(finalValue, 0.5f, 10, 90, true).SetEase(Ease.Linear);
            papers[i].DOMoveY(papersInitialPositions[i].y, finalValue).SetEase(Ease.Linear);
        }

        StartCoroutine(CanClick(maxWaitTime));
    }

    /// <summary>
    /// Runs once every paper is down. It resets the scientist head frame, then either ends the game
    /// or restores the ruler's collider and handler and starts the next round with putQ.
    /// </summary>
    IEnumerator CanClick(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        scientistHead.setCurrentChildIndex(0);

        if (asked >= toAsk)
        {
            DOTween.KillAll(false);
            StopAllCoroutines();
            Debug.Log("END GAME GOOD");
            die(1);
        }
        else
        {
            ruler.GetComponent<BoxCollider2D>().enabled = true;
            ruler.GetOrAddComponent<MouseEventSystem>().MouseEvent += RullerClicked;
            canClick = true;
            canRulerClick = true;

            putQ();
        }
    }

    private void Update()
    {
        //ruler movement
        if(isRulerOnMouse)
        {
            Vector3 newPos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
            newPos.z = 0;

            ruler.transform.position = newPos;

            if(rulerMoveToElectrifyCount < rulerMoveToElectrify)
            {
                // elektrifikovat rukou
                if(newPos.y >= 3f && newPos.y <= 4.2)
                {
                    // An even count waits for arrow 0, an odd count for arrow 1. If arrow 0 is at
                    // x −3, a stroke counts once the ruler's x is −1 or less. Arrow 1 at x 3 needs
                    // x of 1 or more.
                    int temp = rulerMoveToElectrifyCount % 2;

                    if(temp == 0)
                    {
                        if(newPos.x - 2f <= arrows[temp].transform.position.x)
                        {
                            rulerMoveToElectrifyCount++;
                            progressBarTransform.localScale = new Vector3(progressBarTransform.localScale.x + progressBarIncreaseAmount, 1f, 1f);
                            sManager.Play(brushFXClip);
                        }
                    }
                    else
                    {
                        if(newPos.x + 2f >= arrows[temp].transform.position.x)
                        {
                            rulerMoveToElectrifyCount++;
                            progressBarTransform.localScale = new Vector3(progressBarTransform.localScale.x + progressBarIncreaseAmount, 1f, 1f);
                            sManager.Play(brushFXClip);
                        }
                    }

                    // Once the strokes are complete, the head frame changes and the arrow hand
                    // animation is stopped before the target is made clickable.
                    if(rulerMoveToElectrifyCount >= rulerMoveToElectrify)
                    {
                        scientistHead.setCurrentChildIndex(1);
                        isHelpingHandHeadMoving = false;

                        if (MovingHandOnHeadCoroutine != null)
                        {
                            StopCoroutine(MovingHandOnHeadCoroutine);
                            MovingHandOnHeadCoroutine = null;
                            helpingHand.StopClickAnimation();
                        }

                        if (isTutorialOn)
                        {
                            foreach (GameObject obj in arrows)
                            {
                                obj.SetActive(false);
                            }

                            helpingHand.StopClickAnimation();
                            helpingHand.StartClickAnimation(afterElectrifyToClick.transform.position);

                            // In the tutorial, the target unlocks only after one hand cycle, so
                            // the hand is seen pointing at it first. Later rounds unlock it at
                            // once.
                            StartCoroutine(CanAfterElectrifyClick(helpingHand.dTime));
                        }
                        else
                        {
                            canAbovePapersClick = true;
                        }
                    }
                }
            }
        }

        // electrify papers
        if(isElectrified)
        {
            currentElectrifyDuration -= Time.deltaTime;

            if (currentElectrifyDuration <= 0)
            {
                isElectrified = false;

                scientistHead.setCurrentChildIndex(3);
                AnimatePapersDown();
            }
            else
            {
                // The bar shows remaining time as a fraction. With 1.5 seconds left of 3, its x
                // scale is 0.5.
                progressBarNewScaleX = currentElectrifyDuration / electrifyDuration;
                progressBarTransform.localScale = new Vector3(progressBarNewScaleX, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Unlocks the target click after the given delay. It is used only on the tutorial path.
    /// </summary>
    IEnumerator CanAfterElectrifyClick(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        canAbovePapersClick = true;
    }
}
