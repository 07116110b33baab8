/*
 * Runs a tapping scene where each tapped raisin drops into a splash at a randomly chosen bottom
 * slot and then bobs down and up without end. A tap removes that raisin's handler, so each raisin
 * starts its loop once. ActivateSplash, AnimateRaisinDown and AnimateRaisinUp then hand control to
 * one another in that order. animationsDone marks raisins that have finished a rise, and once
 * every entry is set the game ends with a win five seconds later.
 */
using System.Collections;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using Random = UnityEngine.Random;

public class DancingRaisins : MainGameScript
{
    public AudioClip goodFX, splashFX, clickFX;

    public ObjectSequence[] raisins;

    public HelpingHandController helpingHand;
    public Transform[] bottomPositions;
    public GameObject splash;
    public bool canClick;

    /// <summary>
    /// Built with fixed arguments 1 and 0.2; every tween duration in this class is computed from it
    /// out of a start and an end position.
    /// </summary>
    private TimeCalculator timeCalc = new TimeCalculator(1f, 0.2f);

    private Randomizer rndPosition;

    private int currentPos;
    private bool isHelpingHandShowing = true;
    /// <summary>
    /// One entry per raisin, in the order of raisins; it stays 0 until that raisin's first rise
    /// switches its sequence to child 1, then becomes 1.
    /// </summary>
    private int[] animationsDone;
    /// <summary>
    /// Set once all raisins are marked, so the win sound and EndGame are scheduled only once even
    /// though every raisin's loop keeps checking.
    /// </summary>
    private bool isReallyEnd;

    private SoundManager sManager;
    private SoundClip goodFXClip, splashFXClip, clickFXClip;
    void Start()
    {
        SoundManager.reset();
        
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        splashFXClip = sManager.addSound(splashFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        foreach (var raisin in raisins)
        {
            // Every raisin reports to the same handler, which tells raisins apart by the target
            // GameObject.
            raisin.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += RaisinClicked;
        }

        animationsDone = new int[raisins.Length];
        for (int i = 0; i < animationsDone.Length; i++)
        {
            animationsDone[i] = 0;
        }

        // The index this returns picks both the drop column and the later resting position of a
        // tapped raisin.
        rndPosition = new Randomizer(bottomPositions, reset: false);

        putQ();
    }

    void RaisinClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick)
        {
            if (isHelpingHandShowing)
            {
                // The hint hand is destroyed on the first valid tap, and the flag keeps later taps
                // from touching the destroyed object.
                isHelpingHandShowing = false;
                helpingHand.doCircleAnimation = false;
                helpingHand.StopClickAnimation();
                Destroy(helpingHand.gameObject);
            }
            sManager.Play(clickFXClip);
            // Remove ma vrnemo jih na začetek
            target.GetOrAddComponent<MouseEventSystem>().MouseEvent -= RaisinClicked;
            currentPos = rndPosition.getRandom(false);
            // The raisin starts at y 6.3 above the chosen slot and the shared splash sits at y 1.9
            // in the same column, below where the drop stops at y 2.45.
            target.transform.position = new Vector3(bottomPositions[currentPos].position.x, 6.3f, 0);
            splash.transform.position = new Vector3(bottomPositions[currentPos].position.x, 1.9f, 0);
            // dobi čas do določene pozicije
            float time = timeCalc.calcTime(target.transform.position, new Vector3(target.transform.position.x, 2.45f, 0));
            target.transform.DOMoveY(2.45f, time).SetEase(Ease.Linear);
            // currentPos is passed by value because a later tap overwrites the field while this
            // raisin is still falling. The extra 0.01 s lets the drop tween finish before the
            // splash starts.
            StartCoroutine(ActivateSplash(target.GetComponent<ObjectSequence>(), currentPos, time + 0.01f));
        }
    }

    IEnumerator ActivateSplash(ObjectSequence target, int bottomPos, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        sManager.Play(splashFXClip);
        splash.SetActive(true);
        StartCoroutine(AnimateRaisinDown(target, bottomPos));
        // There is only one splash object, hidden a second later; a tap within that second moves
        // it to the new column.
        Invoke("HideSplash", 1f);
    }

    void HideSplash()
    {
        splash.SetActive(false);
    }

    IEnumerator AnimateRaisinDown(ObjectSequence target, int bottomPos)
    {
        yield return new WaitForSeconds(0.01f);
        float time = timeCalc.calcTime(target.transform.position, bottomPositions[bottomPos].position);
        // Descent takes two and a fraction times the computed time, e.g. a computed 1 s becomes
        // between 2.2 s and 3.5 s, so raisins fall out of step.
        time = time * 2 + (time * Random.Range(0.2f, 1.5f));
        target.transform.DOShakeRotation(time, 20, 10, 90, true).SetEase(Ease.Linear);
        target.transform.DOMoveY(bottomPositions[bottomPos].position.y, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + Random.Range(0.5f, 2f));
        StartCoroutine(AnimateRaisinUp(target, bottomPos));
    }

    IEnumerator AnimateRaisinUp(ObjectSequence target, int bottomPos)
    {
        yield return new WaitForSeconds(0.01f);
        // Only the first rise switches the sequence to child 1 and marks the raisin; later rises
        // skip this.
        if (target.CurrentChildIndex != 1)
        {
            target.setCurrentChildIndex(1);
            var pos = System.Array.IndexOf(raisins, target);
            animationsDone[pos] = 1;
        }
        // Every rise ends at y 1.5 and takes twice the computed time.
        float time = timeCalc.calcTime(target.transform.position, new Vector3(target.transform.position.x, 1.5f, 0)) * 2;
        target.transform.DOShakeRotation(time, 20, 10, 90, true).SetEase(Ease.Linear);
        target.transform.DOMoveY(1.5f, time).SetEase(Ease.Linear);
        yield return new WaitForSeconds(time + Random.Range(0.1f, 0.2f));

        // Preverimo če so vsi že kliknjeni
        if (!isReallyEnd)
        {
            bool tempIsReallyEnd = true;
            foreach (int anim in animationsDone)
            {
                if (anim == 0)
                {
                    tempIsReallyEnd = false;
                    break;
                }
            }
            if (tempIsReallyEnd)
            {
                isReallyEnd = true;
                sManager.Play(goodFXClip);
                Debug.Log("All raisins moved at least once, ending in 5 seconds");
                Invoke("EndGame", 5);
            }
        }

        // The down and up coroutines start each other with no exit, so each tapped raisin keeps
        // looping until EndGame stops all coroutines.
        StartCoroutine(AnimateRaisinDown(target, bottomPos));
    }

    void EndGame()
    {
        // Stopping coroutines and killing every tween freezes all raisins before die(1) reports
        // the win.
        StopAllCoroutines();
        DOTween.KillAll();
        canClick = false;
        Debug.Log("END GAME GOOD");
        die(1);
    }

    void putQ()
    {
        // The hint points at the first raisin, and taps stay blocked until this runs at the end of
        // Start.
        helpingHand.StartClickAnimation(raisins[0].transform.position);
        canClick = true;
    }
}
