/*
 * Runs a sun-and-magnifying-glass round in which clicking the glass switches burning on and off,
 * while bugs cross the screen and are knocked out if they touch the sunlight. Start registers the
 * sunlight trigger and the glass click handler, then putQ shows the helping hand and starts the
 * repeating SendBug call. Clicks flip the glass between upright, with sunlight and smoke visible
 * and burn time counting, and tilted, with the beam hidden and burning paused. Update adds up
 * burning time and steps the burn hole through its frames. On the last frame it stops bugs and
 * tweens and calls die(1).
 */
using UnityEngine;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Interface;

public class BurnTheNewspaper : MainGameScript
{
    [Header("Sound")]
    public AudioClip badFX;
    public AudioClip clickFX;

    [Header("Prefabs")]
    public ParticleSystemCleaner poofEffectPrefab;

    public HelpingHandController helpingHand;
    public ObjectSequence bug;
    public GameObject bugObject;
    public Transform bugTransform;
    /// <summary>
    /// The two x values are where a crossing starts and ends. bugMoveSpeed is used as the tween
    /// duration in seconds, not as a speed, and it also sets how often a bug is sent.
    /// </summary>
    public float leftXBugPos = -11.4f, rightXBugPos = 11.4f, bugMoveSpeed = 5f;

    public ObjectSequence burnHole;

    public GameObject magnifyingGlass;
    public GameObject upperSunlight;
    public GameObject sunlight;
    public GameObject smoke;

    public bool canClick;

    public float zDegreeValue = -30;
    public float magnifyingGlassRotateSpeed = 0.5f;

    private Randomizer rndBug;

    private bool isMagnifyingGlassRotated;
    /// <summary>
    /// Starts true, so burn time counts from the first frame, before the glass has ever been
    /// clicked.
    /// </summary>
    private bool isBurning = true;

    public float burnChangeInterval = 10f;
    private float burnTime;

    private bool isEnd;

    private int burnHoleIndex;

    private SoundManager sManager;
    private SoundClip badFXClip, clickFXClip;

    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        //sound setup
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        //setup
        sunlight.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += SunlightEntered;
        magnifyingGlass.GetOrAddComponent<MouseEventSystem>().MouseEvent += MagnifyingGlassClicked;

        rndBug = new Randomizer(bug.children);

        putQ();
    }

    private void MagnifyingGlassClicked(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.MouseUp && canClick)
        {
            if(helpingHand != null)
            {
                helpingHand.StopClickAnimation();
                // The hand is destroyed on the first accepted click. The null check stops later
                // clicks from touching it again.
                Destroy(helpingHand.gameObject);
            }

            sManager.Play(clickFXClip);

            // Cleared here and set back only in each rotation tween's OnComplete, so clicks made
            // while the glass is turning are ignored.
            canClick = false;

            if (isMagnifyingGlassRotated)
            {
                // Burning resumes as soon as the click lands, but the sunlight trigger and smoke
                // come back only when the rotation finishes, so bugs cannot be hit during the
                // turn.
                isBurning = true;
                isMagnifyingGlassRotated = false;

                magnifyingGlass.transform.DORotate(Vector3.zero, magnifyingGlassRotateSpeed).SetEase(Ease.Linear).OnComplete(() =>
                {
                    smoke.SetActive(true);
                    upperSunlight.SetActive(true);
                    sunlight.SetActive(true);
                    canClick = true;
                });
            }
            else
            {
                isBurning = false;
                isMagnifyingGlassRotated = true;

                // The beam objects are hidden before tilting starts, so no bug can enter the
                // sunlight trigger while the glass turns away.
                smoke.SetActive(false);
                upperSunlight.SetActive(false);
                sunlight.SetActive(false);

                magnifyingGlass.transform.DORotate(new Vector3(0f, 0f, zDegreeValue), magnifyingGlassRotateSpeed).SetEase(Ease.Linear).OnComplete(() =>
                {
                    canClick = true;
                });
            }
        }
    }

    private void SunlightEntered(ColliderEventSystem eventTarget, Collider2D other)
    {
        sManager.Play(badFXClip);

        // The poof spawns one unit above whatever entered the beam, at z 0. That object is then
        // deactivated, and SendBug reactivates bugObject on its next launch.
        Instantiate(poofEffectPrefab, new Vector3(other.transform.position.x, other.transform.position.y + 1f, 0), Quaternion.identity);

        other.gameObject.SetActive(false);
    }

    private void putQ()
    {
        helpingHand.StartClickAnimation(new Vector3(magnifyingGlass.transform.position.x - 2, magnifyingGlass.transform.position.y + 0.3f, 0f));
        // With bugMoveSpeed 5, a bug is sent at once and then every 6 seconds: a 5 second crossing
        // followed by a 1 second pause.
        InvokeRepeating("SendBug", 0f, bugMoveSpeed + 1f);

        canClick = true;
    }

    private void SendBug()
    {
        // Refills the randomizer once it reports no numbers left, so the bug frames keep cycling
        // for as long as the round lasts.
        if (!rndBug.randomRule.hasNumbersLeft())
        {
            rndBug.randomRule.Reset();
        }

        if (Random.value <= 0.5f)
        {
            bugTransform.position = new Vector3(leftXBugPos, bugTransform.position.y, 0f);
            // A negative x scale mirrors the bug for the left-to-right trip. The other branch
            // restores scale 1 for right-to-left.
            bugTransform.localScale = new Vector3(-1f, 1f, 1f);
            if (!bugObject.activeSelf)
            {
                bugObject.SetActive(true);
            }
            bug.setCurrentChildIndex(rndBug.getRandom());
            bugTransform.DOMoveX(rightXBugPos, bugMoveSpeed).SetEase(Ease.Linear);
        }
        else
        {
            bugTransform.position = new Vector3(rightXBugPos, bugTransform.position.y, 0f);
            bugTransform.localScale = new Vector3(1f, 1f, 1f);
            if (!bugObject.activeSelf)
            {
                bugObject.SetActive(true);
            }
            bug.setCurrentChildIndex(rndBug.getRandom());
            bugTransform.DOMoveX(leftXBugPos, bugMoveSpeed).SetEase(Ease.Linear);
        }
    }

    void Update()
    {
        if (isEnd)
        {
            return;
        }

        //is burning
        if (isBurning)
        {
            // Time is only added while burning. burnTime is not cleared on tilting, so partial
            // progress toward the next frame is kept.
            burnTime += Time.deltaTime;

            if (burnTime >= burnChangeInterval)
            {
                burnTime = 0f;


                burnHoleIndex++;
                burnHole.setCurrentChildIndex(burnHoleIndex);

                    // With 5 burn hole frames and an interval of 10, the index reaches 4 after 40
                    // seconds of burning, and that ends the round.
                    if (burnHoleIndex >= burnHole.children.Length - 1)
                    {
                        isEnd = true;
                        canClick = false;

                        // CancelInvoke stops further SendBug calls and KillAll halts the moving
                        // bug and any glass rotation before die(1) reports success.
                        CancelInvoke();
                        DOTween.KillAll(false);

                        Debug.Log("END GAME GOOD");
                        die(1);
                    }
            }
        }
    }
}
