/*
 * Runs a three-step scripted scene: select the bottle and then the glass to pour water, select the
 * flower and then the glass to move the flower into the glass, and select the perfume and then the
 * glass to colour the water, spin the clock hands twice and end the game. Each item click only
 * arms the glass and increments step, and GlassClicked switches on step to start that item's tween
 * and coroutine. Each coroutine ends in a Done method that unlocks the next item, so the per-item
 * flags enforce the order.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Interface;

public class ColorizeFlowerWater : MainGameScript
{
    /// <summary>
    /// canClick gates every handler; the per-item flags let only the next expected object react,
    /// and canGlassClick is armed by each item click and cleared by the glass click.
    /// </summary>
    public bool canClick, canGlassClick, canBottleClick, canPerfumeClick, canFlowerClick;

    /// <summary>
    /// Speed handed to TimeCalculator, which turns a start and an end position into the duration
    /// used for every flight tween in this scene.
    /// </summary>
    public float timeCalcSpeed = 0.1f;
    public float perfumeRotateZAngle = -75f;
    public float waterSurfaceYPos = 1.1f;
    public float waterBottomPosition = 6f;
    /// <summary>
    /// Both are seconds per full turn; twelve minute turns at 0.166 s take 1.992 s, close to one 2
    /// s hour turn, so both hands finish at about the same time.
    /// </summary>
    public float minuteRotateSpeed = 0.166f;
    public float hourRotateSpeed = 2f;
    private bool isTutorialOn = true;

    private TimeCalculator timeCalc;

    public AudioClip goodFX;
    public AudioClip pourWaterFX;
    public AudioClip fallInWaterFX;
    public AudioClip clockFX;
    public AudioClip clickFX;

    public ParticleSystemCleaner goodEffectPrefab;
    public HelpingHandController helpingHand;

    public ObjectSequence bottle;
    public GameObject glass;
    public Animator glassAnimator;
    public Transform glassPosition;
    public GameObject perfume;
    public GameObject perfumeParticlePrefab;
    public Transform perfumeParticlePosition;
    public GameObject flower;
    public SpriteRenderer flowerTulpineRenderer, flowerTopRenderer;
    public GameObject flowerInGlass;
    public Animator flowerInGlassAnimator, tulpinaInGlassAnimator;
    public Transform clockHour, clockMinute;

    /// <summary>
    /// Counts item selections: 1 after the bottle, 2 after the flower and 3 after the perfume;
    /// GlassClicked picks its action from this value.
    /// </summary>
    private int step;
    /// <summary>
    /// Saved in Start, before any tween moves them, so the bottle and perfume can fly back home
    /// after use.
    /// </summary>
    private Vector3 bottleInitialPos, perfumeInitialPos;
    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip pourWaterFXClip;
    private SoundClip fallInWaterFXClip;
    private SoundClip clockFXClip;
    private SoundClip clickFXClip;
    
    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        pourWaterFXClip = sManager.addSound(pourWaterFX, "SFX");
        fallInWaterFXClip = sManager.addSound(fallInWaterFX, "SFX");
        clockFXClip = sManager.addSound(clockFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        glass.GetOrAddComponent<MouseEventSystem>().MouseEvent += GlassClicked;
        perfume.GetOrAddComponent<MouseEventSystem>().MouseEvent += PerfumeClicked;
        flower.GetOrAddComponent<MouseEventSystem>().MouseEvent += FlowerClicked;
        // The bottle is an ObjectSequence, so it uses SequenceMouseEvent, whose handler receives
        // the sequence and can reach its CurrentChild.
        bottle.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += BottleClicked;
        timeCalc = new TimeCalculator(1f, timeCalcSpeed);

        bottleInitialPos = bottle.transform.position;
        perfumeInitialPos = perfume.transform.position;

        // putQ starts at step 0 with only the bottle accepting clicks.
        putQ();
    }

    private void BottleClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (canBottleClick)
                {
                    canBottleClick = false;
                    sManager.Play(clickFXClip);
                    canGlassClick = true;
                    step++;
                    // Halving the alpha of the bottle's currently shown child marks it as
                    // selected; case 1 of GlassClicked sets it back to 1.
                    SpriteRenderer bottle = target.CurrentChild.GetComponent<SpriteRenderer>();
                    bottle.color = new Color(bottle.color.r, bottle.color.g, bottle.color.b, 0.5f);
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.StartClickAnimation(glassPosition.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// waitTime is the upward flight time plus 0.01 s, so pouring starts only after the bottle has
    /// reached y 8.15.
    /// </summary>
    private IEnumerator BottleFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        sManager.Play(pourWaterFXClip);
        glassAnimator.Play("toarna_apa_pahar", 0);
        // Waits 1.571 s while the glass animation plays, then switches the bottle to child 1 and
        // flies it back; only Y is tweened because the bottle rose straight up.
        yield return new WaitForSeconds(1.571f);
        bottle.setCurrentChildIndex(1);
        float timeFly = timeCalc.calcTime(bottle.transform.position, bottleInitialPos);
        bottle.transform.DOMoveY(bottleInitialPos.y, timeFly).SetEase(Ease.InSine).OnComplete(BottleDone);
    }

    /// <summary>
    /// Runs from the return tween's OnComplete, so the flower unlocks only once the bottle is home.
    /// </summary>
    private void BottleDone()
    {
        canFlowerClick = true;
        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(flower.transform.position);
        }
    }

    private void FlowerClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (canFlowerClick)
                {
                    canFlowerClick = false;
                    sManager.Play(clickFXClip);
                    canGlassClick = true;
                    step++;
                    flowerTulpineRenderer.color = new Color(flowerTulpineRenderer.color.r, flowerTulpineRenderer.color.g, flowerTulpineRenderer.color.b, 0.5f);
                    flowerTopRenderer.color = new Color(flowerTopRenderer.color.r, flowerTopRenderer.color.g, flowerTopRenderer.color.b, 0.5f);
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.StartClickAnimation(glassPosition.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The flower has already risen to y 2.4 in GlassClicked; here it slides to flowerInGlass's x
    /// and then down to its y. Each wait adds 0.01 s to the tween time, so the next tween starts
    /// from the finished position.
    /// </summary>
    private IEnumerator FlowerFlyUpDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Vector3 pos = new Vector3(flowerInGlass.transform.position.x, flower.transform.position.y, 0);
        float time = timeCalc.calcTime(flower.transform.position, pos);
        flower.transform.DOMoveX(pos.x, time).SetEase(Ease.InSine);
        yield return new WaitForSeconds(time + 0.01f);
        time = timeCalc.calcTime(flower.transform.position, flowerInGlass.transform.position);
        flower.transform.DOMoveY(flowerInGlass.transform.position.y, time).SetEase(Ease.InSine);
        yield return new WaitForSeconds(time + 0.01f);
        // The moving flower is swapped for the flowerInGlass object, which carries the animators
        // used in PerfumeDone.
        flower.SetActive(false);
        flowerInGlass.SetActive(true);
        FlowerDone();
    }

    private void FlowerDone()
    {
        canPerfumeClick = true;
        if (isTutorialOn)
        {
            helpingHand.gameObject.SetActive(true);
            helpingHand.StartClickAnimation(perfume.transform.position);
        }
    }

    private void PerfumeClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (canPerfumeClick)
                {
                    canPerfumeClick = false;
                    sManager.Play(clickFXClip);
                    canGlassClick = true;
                    step++;
                    SpriteRenderer perfume = this.perfume.GetComponent<SpriteRenderer>();
                    perfume.color = new Color(perfume.color.r, perfume.color.g, perfume.color.b, 0.5f);
                    if (isTutorialOn)
                    {
                        helpingHand.StopClickAnimation();
                        helpingHand.StartClickAnimation(glassPosition.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once beside the glass, the perfume tilts to perfumeRotateZAngle in 0.5 s and drops four
    /// particles 0.2 s apart. It then starts the glass animation, turns upright and flies home, and
    /// PerfumeDone runs when it arrives.
    /// </summary>
    private IEnumerator PerfumeFlyDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        perfume.transform.DORotate(new Vector3(0f, 0f, perfumeRotateZAngle), 0.5f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.501f);
        for (int i = 0; i < 4; i++)
        {
            GameObject perfumeParticle = Instantiate(perfumeParticlePrefab, perfumeParticlePosition.position, Quaternion.identity);
            // Each drop falls from perfumeParticlePosition to waterSurfaceYPos over twice the
            // computed time; on arrival DestroyParticle plays the splash sound and removes it.
            float timeFly = timeCalc.calcTime(perfumeParticle.transform.position, new Vector3(perfumeParticle.transform.position.x, waterSurfaceYPos, 0));
            // The lambda captures the loop-local perfumeParticle, so each tween destroys its own
            // drop.
            perfumeParticle.transform.DOMoveY(waterSurfaceYPos, timeFly * 2).SetEase(Ease.InSine).OnComplete(()=> { DestroyParticle(perfumeParticle); });
            yield return new WaitForSeconds(0.2f);
        }
        glassAnimator.Play("se_coloreaza_pahar", 0);
        perfume.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InSine);
        yield return new WaitForSeconds(0.501f);
        float flyTime = timeCalc.calcTime(perfume.transform.position, perfumeInitialPos);
        perfume.transform.DOMove(perfumeInitialPos, flyTime).SetEase(Ease.InSine).OnComplete(PerfumeDone);
    }

    private void DestroyParticle(GameObject sParticle)
    {
        sManager.Play(fallInWaterFXClip);
        Destroy(sParticle);
    }

    /// <summary>
    /// Runs two clock rounds back to back, with the second pair of tweens delayed by
    /// hourRotateSpeed, the length of the first hour turn. The end of the first round starts the
    /// stem and flower animations. The end of the second stops the clock sound held in sClock,
    /// plays the good sound and spawns the effect whose ParticleSystemDone calls EndGame.
    /// </summary>
    private void PerfumeDone()
    {
        AudibleSound sClock = sManager.Play(clockFXClip);
        tulpinaInGlassAnimator.Play("coloreaza_tulpina", 0);
        // With RotateMode.FastBeyond360, the -360 target is one full clockwise turn rather than no
        // motion, and SetLoops(12) repeats that turn twelve times.
        clockMinute.DORotate(new Vector3(0f, 0f, -360f), minuteRotateSpeed, RotateMode.FastBeyond360).SetLoops(12).SetEase(Ease.InSine);
        clockHour.DORotate(new Vector3(0f, 0f, -360f), hourRotateSpeed, RotateMode.FastBeyond360).SetEase(Ease.InSine).OnComplete(() => {
            tulpinaInGlassAnimator.Play("mov_tulpina", 0); flowerInGlassAnimator.Play("coloreaza_floare", 0);
        });
        clockMinute.DORotate(new Vector3(0f, 0f, -360f), minuteRotateSpeed, RotateMode.FastBeyond360).SetLoops(12).SetEase(Ease.InSine).SetDelay(hourRotateSpeed);
        clockHour.DORotate(new Vector3(0f, 0f, -360f), hourRotateSpeed, RotateMode.FastBeyond360).SetEase(Ease.InSine).SetDelay(hourRotateSpeed).OnComplete(
            () =>
            {
                sClock.Stop();
                flowerInGlassAnimator.Play("mov_idle_floare", 0);
                sManager.Play(goodFXClip);
                ParticleSystemCleaner sysCleaner = GameObject.Instantiate(goodEffectPrefab, flowerInGlassAnimator.transform.position, Quaternion.identity);
                sysCleaner.ParticleSystemDone += EndGame;
            });
    }

    /// <summary>
    /// Reached only from the final particle effect; die(1) ends the game with the good result.
    /// </summary>
    private void EndGame(ParticleSystemEvent target)
    {
        Debug.Log("END GAME GOOD");
        canClick = true;
        die(1);
    }

    /// <summary>
    /// Acts once per item selection: it clears canGlassClick, restores the selected item's alpha,
    /// hides the hand and starts that step's tween. The follow-up coroutine is given flyTime + 0.01
    /// s so it runs after the tween ends. A step value outside 1 to 3 matches no case, so only the
    /// click sound plays.
    /// </summary>
    private void GlassClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                if (canGlassClick)
                {
                    canGlassClick = false;
                    sManager.Play(clickFXClip);
                    switch (step)
                    {
                        case 1:
                            {
                                SpriteRenderer bottle = this.bottle.CurrentChild.GetComponent<SpriteRenderer>();
                                bottle.color = new Color(bottle.color.r, bottle.color.g, bottle.color.b, 1.0f);
                                if (isTutorialOn)
                                {
                                    helpingHand.StopClickAnimation();
                                    helpingHand.gameObject.SetActive(false);
                                }
                                // The bottle rises straight up to y 8.15 above the glass.
                                Vector3 flyVec = new Vector3(this.bottle.transform.position.x, 8.15f, 0);
                                float flyTime = timeCalc.calcTime(this.bottle.transform.position, flyVec);
                                this.bottle.transform.DOMoveY(flyVec.y, flyTime).SetEase(Ease.InSine);
                                StartCoroutine(BottleFlyDone(flyTime + 0.01f));
                                break;
                            }
                        case 2:
                            {
                                flowerTulpineRenderer.color = new Color(flowerTulpineRenderer.color.r, flowerTulpineRenderer.color.g, flowerTulpineRenderer.color.b, 1.0f);
                                flowerTopRenderer.color = new Color(flowerTopRenderer.color.r, flowerTopRenderer.color.g, flowerTopRenderer.color.b, 1.0f);
                                if (isTutorialOn)
                                {
                                    helpingHand.StopClickAnimation();
                                    helpingHand.gameObject.SetActive(false);
                                }
                                Vector3 flyVec = new Vector3(flower.transform.position.x, 2.4f, 0);
                                float flyTime = timeCalc.calcTime(flower.transform.position, flyVec);
                                // While rising, the flower turns to flowerInGlass's rotation, so
                                // it already matches when the two objects are swapped.
                                flower.transform.DORotate(flowerInGlass.transform.rotation.eulerAngles, flyTime).SetEase(Ease.InSine);
                                flower.transform.DOMoveY(flyVec.y, flyTime).SetEase(Ease.InSine);
                                StartCoroutine(FlowerFlyUpDone(flyTime + 0.01f));
                                break;
                            }
                        case 3:
                            {
                                SpriteRenderer perfume = this.perfume.GetComponent<SpriteRenderer>();
                                perfume.color = new Color(perfume.color.r, perfume.color.g, perfume.color.b, 1.0f);
                                if (isTutorialOn)
                                {
                                    helpingHand.StopClickAnimation();
                                    helpingHand.gameObject.SetActive(false);
                                }
                                // The perfume's target is 1 unit left of the glass at y 2.9.
                                Vector3 flyVec = new Vector3(glass.transform.position.x-1f, 2.9f, 0);
                                float flyTime = timeCalc.calcTime(this.perfume.transform.position, flyVec);
                                this.perfume.transform.DOMove(flyVec, flyTime).SetEase(Ease.InSine);
                                StartCoroutine(PerfumeFlyDone(flyTime + 0.01f));
                                break;
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the starting state: step 0, the hand on the bottle and only the bottle accepting
    /// clicks.
    /// </summary>
    private void putQ()
    {
        step = 0;
        if (isTutorialOn)
        {
            helpingHand.StartClickAnimation(bottle.transform.position);
        }
        canClick = true;
        canBottleClick = true;
    }
}
