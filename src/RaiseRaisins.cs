/*
 * Runs a timed game where raisins sink back toward their start height and each tap lifts one a
 * random distance. A raisin entering the water-top trigger is retired, and retiring all of them
 * wins. RaisinClicked raises a raisin with a tween whose completion calls StartFalling, and the
 * fall's completion calls TakeLife, which ends with a loss when lifeHUD reports zero lives. Update
 * grows yellowBar with elapsed time and ends with a loss when gameTime runs out. All three end
 * paths set isEnd and canClick to stop further input and timing.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class RaiseRaisins : MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX, badFX, clickFX;
    public ParticleSystemCleaner goodEffectPrefab;
    public GameObject[] raisins;
    public Transform yellowBar;
    public GameObject waterTop;

    public bool canClick;

    public float gameTime = 60;

    public float minIncreaseAmount = 0.3f;
    public float maxIncreaseAmount = 1f;

    public float timeCalcSpeed = 1;

    private TimeCalculator timeCalc;

    private float increaseTime;

    private bool isEnd = false;

    /// <summary>
    /// Starting y of each raisin, indexed like raisins; a falling raisin returns to this height and
    /// costs a life there.
    /// </summary>
    private float[] initialYPositions;

    /// <summary>
    /// Counts water-top trigger entries; the win fires when it reaches raisins.Length.
    /// </summary>
    private int raisinsAtWaterTop = 0;

    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, clickFXClip;
    void Start()
    {
        SoundManager.reset();
        
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        initialYPositions = new float[raisins.Length];
        for (int i = 0; i < raisins.Length; i++)
        {
            raisins[i].gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += RaisinClicked;
            initialYPositions[i] = raisins[i].transform.position.y;
        }

        waterTop.gameObject.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += WaterTopReached;

        increaseTime = 0;
        // Built in Start so the inspector value of timeCalcSpeed is used.
        timeCalc = new TimeCalculator(1, timeCalcSpeed);

        putQ();
    }

    void WaterTopReached(ColliderEventSystem eventTarget, Collider2D other)
    {
        sManager.Play(goodFXClip);
        Instantiate(goodEffectPrefab, other.transform.position, Quaternion.identity);
        // other is treated as a raisin carrying a RaisinController and the click handler.
        GameObject currentRaisin = other.gameObject;
        // Odstranimo mu 'mouse event system' (ker je že dosegel zgoraj)
        currentRaisin.GetOrAddComponent<MouseEventSystem>().MouseEvent -= RaisinClicked;
        // Da takoj zjebe se od visoko pade
        currentRaisin.GetComponent<RaisinController>().canBeClicked = false;
        // Killing the raisin's tweens cancels its fall, so its TakeLife callback never runs.
        currentRaisin.transform.DOKill();

        raisinsAtWaterTop++;
        if (raisinsAtWaterTop >= raisins.Length)
        {
            isEnd = true;
            canClick = false;
            DOTween.KillAll();
            Debug.Log("END GAME GOOD");
            die(1);
        }
    }

    void RaisinClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick)
        {
            var targetRaisinController = target.GetComponent<RaisinController>();
            // The raisin is locked during its rise and unlocked when its fall starts, so taps
            // during a rise do nothing.
            if (!targetRaisinController.canBeClicked)
            {
                return;
            }

            sManager.Play(clickFXClip);
            targetRaisinController.canBeClicked = false;

            // Killing the current fall before the new rise also drops that fall's pending
            // TakeLife.
            target.transform.DOKill();
            // Target height is the current y plus a random amount, e.g. with the default 0.3 and 1
            // a raisin at y 1 rises to between 1.3 and 2.
            float increaseAmount = target.transform.position.y + Random.Range(minIncreaseAmount, maxIncreaseAmount);
            float time = timeCalc.calcTime(target.transform.position, new Vector3(target.transform.position.x, increaseAmount, 0));
            target.transform.DOShakeRotation(time, 10, 10, 90, true).SetEase(Ease.Linear);
            target.transform.DOMoveY(increaseAmount, time).SetEase(Ease.Linear).OnComplete(
                () => StartFalling(target, targetRaisinController));
        }
    }

    void StartFalling(GameObject target, RaisinController targetRaisinController)
    {
        targetRaisinController.canBeClicked = true;
        int index = System.Array.IndexOf(raisins, target);
        float time = timeCalc.calcTime(target.transform.position, new Vector3(target.transform.position.x, initialYPositions[index], 0));
        time *= 5; // s tem ker prej hiter pade se zjebe mal in reached ball ne dela
        target.transform.DOMoveY(initialYPositions[index], time).SetEase(Ease.Linear).OnComplete(TakeLife);
    }

    void TakeLife()
    {
        Debug.Log("CANDY REACHED BOTTOM");
        sManager.Play(badFXClip);
        // Losing the last life ends the game with die(0).
        if(lifeHUD.decreaseLifes() == 0)
        {
            Debug.Log("END GAME BAD");
            isEnd = true;
            canClick = false;
            DOTween.KillAll();
            die(0);
        }
    }

    void putQ()
    {
        canClick = true;
    }

    void Update()
    {
        if (isEnd)
        {
            return;
        }
        increaseTime += Time.deltaTime;
        // Fraction of gameTime elapsed, e.g. 30 s of 60 gives 0.5 and scales the bar to half its
        // width.
        float timeClacProgress = (increaseTime / gameTime);
        if (timeClacProgress >= 1)
        {
            isEnd = true;
            canClick = false;
            DOTween.KillAll();
            Debug.Log("TIME UP, END GAME BAD");
            die(0);
            return;
        }
        yellowBar.transform.localScale = new Vector3(timeClacProgress, 1, 1);
    }
}
