/*
 * Runs a conveyor round in which objects slide toward a trash collector and the player must click
 * the magnet only for objects whose name contains "metal". Start records the start positions of
 * the object, bands, magnet and collector, then putQ picks an object and starts the belt tweens. A
 * correct magnet click pulls the object up and carries it off screen with the magnet. An unclicked
 * object reaches the collector, which is judged by whether its name contains "gunoi", then lowered
 * away and brought back in a chain of tween callbacks. Every path ends in ResetGame, which
 * finishes after toAsk rounds or swaps the band pair and starts another. Lives are lost on wrong
 * outcomes, and die(0) is called when none remain.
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

public class MagnetClicker : MainGameScript
{
    [Header("Sound")]
    public AudioClip goodFX, badFX, electricFX, machineFX;

    [Header("Visual")]
    public ParticleSystemCleaner goodEffectPrefab;
    public LifeHUD lifeHUD;

    public ObjectSequence objectForMagnet;
    public float objectMoveSpeed = 5f;

    public GameObject magnet;
    public GameObject[] magnetForces;
    public Transform magnetPos;
    public Transform trashCollector;
    public float trashCollectorToMoveYPos = -1f;
    public float trashMachineOutOfScreenY = -5f;
    public float magnetOutOfScreenY = -5f;

    public Transform[] movingBands, movingBands2;

    public bool canClick;

    public int toAsk = 5;
    private Randomizer rndForm;
    private int asked = 0;

    private Vector3 objectOriginalPosition;
    /// <summary>
    /// These hold the start positions of both band pairs. ResetGame uses them to swap the two
    /// segments each round.
    /// </summary>
    private Vector3 movingBandOriginalPosition, movingBand2OriginalPosition, movingBandOriginalPosition2, movingBand2OriginalPosition2;
    private Vector3 magnetOriginalPosition;
    private Vector3 trashCollectorOriginalPosition;

    public float timeCalcSpeed = 0.1f;
    private TimeCalculator timeCalc;

    private bool isMagnetAnimating;
    public float magnetAnimateSpeed = 0.2f;

    /// <summary>
    /// Chooses which band pair travels away with the collector. It flips between 0 and 1 in
    /// ResetGame.
    /// </summary>
    private int bandNumber = 0;

    /// <summary>
    /// Clicks on the magnet only count while the object's x is inside this range. Outside it,
    /// clicks are ignored and nothing is lost.
    /// </summary>
    public float leftClickLimit = -5f, rightClickLimit = 5f;

    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, electricFXClip, machineFXClip;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        //sound setup
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        electricFXClip = sManager.addSound(electricFX, "SFX");
        machineFXClip = sManager.addSound(machineFX, "SFX");

        //setup
        magnet.GetOrAddComponent<MouseEventSystem>().MouseEvent += MagnetClicked;
        magnet.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += MagnetTriggerEntered;

        rndForm = new Randomizer(objectForMagnet.children);

        objectOriginalPosition = objectForMagnet.transform.position;
        movingBandOriginalPosition = movingBands[0].position;
        movingBand2OriginalPosition = movingBands2[0].position;
        movingBandOriginalPosition2 = movingBands[1].position;
        movingBand2OriginalPosition2 = movingBands2[1].position;
        magnetOriginalPosition = magnet.transform.position;
        trashCollectorOriginalPosition = trashCollector.position;

        timeCalc = new TimeCalculator(1f, timeCalcSpeed);

        // start
        putQ();
    }

    private void MagnetTriggerEntered(ColliderEventSystem eventTarget, Collider2D other)
    {
        // Killing tweens with complete set to false skips their OnComplete callbacks. If the
        // collider's parent is the pulled object, its pending ResetGame is dropped and
        // MoveMagnetOutOfScreen takes over.
        other.transform.parent.DOKill(false);
        MoveMagnetOutOfScreen();
    }

    private void MagnetClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseUp && canClick && objectForMagnet.transform.position.x >= leftClickLimit && 
            objectForMagnet.transform.position.x <= rightClickLimit)
        {
            canClick = false;
            if (objectForMagnet.CurrentChild.name.Contains("metal"))
            {
                Debug.Log("GOOD OBJECT");
                sManager.Play(goodFXClip);
                Instantiate(goodEffectPrefab, target.transform.position, Quaternion.identity);

                objectForMagnet.transform.DOKill(false);
                sManager.Play(electricFXClip);

                isMagnetAnimating = true;
                StartCoroutine(AnimateMagnetForces());
                // KillAll stops the belt tweens and the object's putQ tween, so ObjectMoveDone
                // does not fire. The pull tween below is created afterward, so it survives.
                DOTween.KillAll(false);

                float time = timeCalc.calcTime(objectForMagnet.transform.position, magnetPos.position);
                // The pull takes two thirds of the time timeCalc derives for that distance.
                time *= 0.66f;
                objectForMagnet.transform.DOMove(magnetPos.position, time).SetEase(Ease.Linear).OnComplete(ResetGame);
            }
            else
            {
                Debug.Log("BAD OBJECT");
                sManager.Play(badFXClip);

                // A wrong click costs a life but keeps canClick false, so the object rides on to
                // the collector, where ObjectMoveDone judges it again.
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    DOTween.KillAll(false);
                    die(0);
                }
            }
        }
    }

    IEnumerator AnimateMagnetForces()
    {
        while (isMagnetAnimating)
        {
            magnetForces[0].SetActive(!magnetForces[0].activeSelf);
            magnetForces[1].SetActive(!magnetForces[1].activeSelf);

            yield return new WaitForSeconds(magnetAnimateSpeed);
        }
    }

    private void MoveMagnetOutOfScreen()
    {
        // Parenting the object to the magnet makes it rise with the magnet as it leaves the
        // screen.
        objectForMagnet.transform.parent = magnet.transform;

        magnet.transform.DOMoveY(magnetOutOfScreenY, 1f).SetEase(Ease.Linear).OnComplete(MoveMagnetDown);
    }

    private void putQ()
    {
        asked++;

        if (!rndForm.randomRule.hasNumbersLeft())
        {
            rndForm.randomRule.Reset();
        }

        objectForMagnet.setCurrentChildIndex(rndForm.getRandom());
        objectForMagnet.transform.DOMoveX(trashCollector.position.x, objectMoveSpeed).SetEase(Ease.Linear).OnComplete(ObjectMoveDone);

        // All four band pieces move 19.15 units right over the same duration as the object, so the
        // belt and the object travel together.
        movingBands[0].DOMoveX(movingBands[0].position.x + 19.15f, objectMoveSpeed).SetEase(Ease.Linear);
        movingBands2[0].DOMoveX(movingBands2[0].position.x + 19.15f, objectMoveSpeed).SetEase(Ease.Linear);
        movingBands[1].DOMoveX(movingBands[1].position.x + 19.15f, objectMoveSpeed).SetEase(Ease.Linear);
        movingBands2[1].DOMoveX(movingBands2[1].position.x + 19.15f, objectMoveSpeed).SetEase(Ease.Linear);

        canClick = true;
    }

    private void ObjectMoveDone()
    {
        // The object has reached the collector. Clicks stay off through the collector sequence
        // until putQ re-enables them.
        canClick = false;
        if (objectForMagnet.CurrentChild.name.Contains("gunoi"))
        {
            Debug.Log("GOOD OBJECT");
            sManager.Play(goodFXClip);
        }
        else
        {
            Debug.Log("BAD OBJECT");
            sManager.Play(badFXClip);

            // When the last life is lost, the method returns before the collector sequence starts,
            // so ResetGame is never reached.
            if (lifeHUD.decreaseLifes() == 0)
            {
                Debug.Log("END GAME BAD");
                canClick = false;
                DOTween.KillAll(false);
                die(0);

                return;
            }
        }

        sManager.Play(machineFXClip);
        // Starts a callback chain: lower the collector, carry it off screen, bring it back up,
        // return it to its start, then ResetGame. Each step's duration comes from timeCalc and the
        // distance to travel.
        float time = timeCalc.calcTime(trashCollector.position, new Vector3(trashCollector.position.x, trashCollectorToMoveYPos));
        trashCollector.DOMoveY(trashCollectorToMoveYPos, time).SetEase(Ease.Linear).OnComplete(MoveEverythingDown);
    }

    private void MoveEverythingDown()
    {
        // The object rides on the current band, and that band rides on the collector, so both
        // leave the screen together.
        objectForMagnet.transform.parent = movingBands2[bandNumber];
        movingBands2[bandNumber].parent = trashCollector;

        float time = timeCalc.calcTime(trashCollector.position, new Vector3(trashCollector.position.x, trashMachineOutOfScreenY));
        trashCollector.DOMoveY(trashMachineOutOfScreenY, time).SetEase(Ease.Linear).OnComplete(MoveTrashMachineUp);
    }

    private void MoveTrashMachineUp()
    {
        // The object is detached and hidden while off screen. ResetGame moves it back and shows it
        // again.
        objectForMagnet.transform.parent = null;
        objectForMagnet.gameObject.SetActive(false);

        float time = timeCalc.calcTime(trashCollector.position, new Vector3(trashCollector.position.x, trashCollectorToMoveYPos));
        trashCollector.DOMoveY(trashCollectorToMoveYPos, time).SetEase(Ease.Linear).OnComplete(MoveTrashMachineToOriginalPos);
    }

    private void MoveTrashMachineToOriginalPos()
    {
        // The band is released before the collector returns to its start. ResetGame then puts the
        // band back in place.
        movingBands2[bandNumber].parent = null;
        float time = timeCalc.calcTime(trashCollector.position, trashCollectorOriginalPosition);
        trashCollector.DOMoveY(trashCollectorOriginalPosition.y, time).SetEase(Ease.Linear).OnComplete(ResetGame);
    }

    private void MoveMagnetDown()
    {
        isMagnetAnimating = false;
        // Stops the force-flash coroutine and hides both force objects, so they are not left in
        // whatever state the flashing reached.
        StopAllCoroutines();
        magnetForces[0].SetActive(false);
        magnetForces[1].SetActive(false);
        objectForMagnet.transform.parent = null;
        objectForMagnet.transform.position = objectOriginalPosition;

        magnet.transform.DOMoveY(magnetOriginalPosition.y, 1f).SetEase(Ease.Linear).OnComplete(ResetGame);
    }

    private void ResetGame()
    {
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD");
            DOTween.KillAll(false);
            die(1);
        }
        else
        {
            objectForMagnet.transform.position = objectOriginalPosition;
            objectForMagnet.gameObject.SetActive(true);
            // Flipping bandNumber swaps the two band segments. With bandNumber 0 before the flip,
            // pair 1 takes pair 0's first-round starting spot and pair 0 takes pair 1's.
            int temp = bandNumber;
            bandNumber = bandNumber == 0 ? 1 : 0;
            movingBands[bandNumber].position = movingBandOriginalPosition;
            movingBands2[bandNumber].position = movingBand2OriginalPosition;
            movingBands[temp].position = movingBandOriginalPosition2;
            movingBands2[temp].position = movingBand2OriginalPosition2;
            trashCollector.position = trashCollectorOriginalPosition;

            putQ();
        }
    }
}
