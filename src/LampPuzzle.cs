/*
 * A lamp-assembly puzzle with scrollable sets of pieces, each slot showing a randomly chosen
 * variant. The player selects a piece, which pulses, then clicks a transparent outline slot with
 * the same name. A correct placement makes the slot opaque and fades the piece. Once every outline
 * slot is opaque, a particle effect plays and its end calls die(1). Wrong slots cost a life
 * through LifeHUD, once each per selection, and zero lives calls die(0). The arrows scroll allSets
 * by yStep per position and block clicks until the scroll finishes.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class LampPuzzle : MainGameScript
{

    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    /// <summary>
    /// Vertical distance between sets: the container's y is yStep times currentPosition, e.g. 8.02
    /// × 2 = 16.04 at position 2.
    /// </summary>
    public float yStep = 8.02F;
    public Transform allSets;
    /// <summary>
    /// Index of the visible set, from 0 to allSets.childCount - 1; moveUp and moveDown keep it in
    /// that range.
    /// </summary>
    public int currentPosition;
    public GameObject upArrow;
    public GameObject downArrow;
    public GameObject lampPieceParent;
    public GameObject lampGrid;
    public GameObject lampFull;
    public ParticleSystemCleaner goodEndEffect;

    private GameObject currentSelected;
    /// <summary>
    /// Lamp outline pieces already tried wrongly with the current selection; cleared when the
    /// selection changes or on a correct placement, so each wrong slot costs a life only once.
    /// </summary>
    private List<GameObject> alreadyClicked;
    private bool canClick = true;
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip clickFXClip;


    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        upArrow.AddComponent<MouseEventSystem>().MouseEvent += moveUp;
        downArrow.AddComponent<MouseEventSystem>().MouseEvent += moveDown;
        displayArrows();
        // One Randomizer, built from the first sequence handled, supplies the child index for
        // every sequence. Only the chosen child gets a click handler.
        Randomizer randomizer = null;
        for (int j = 0; j < allSets.childCount; j++)
        {
            Transform set = allSets.GetChild(j);
            for (int i = 0; i < set.childCount; i++)
            {
                ObjectSequence obseq = set.GetChild(i).gameObject.GetComponent<ObjectSequence>();
                // The last slot of the first set is hidden and gets no handler.
                if (j == 0 && i == (set.childCount - 1))
                {
                    obseq.gameObject.SetActive(false);
                    continue;
                }
                if (randomizer == null)
                {
                    randomizer = new Randomizer((System.Array)obseq.children);
                }
                obseq.setCurrentChildIndex(randomizer.getRandom());
                obseq.CurrentChild.AddComponent<MouseEventSystem>().MouseEvent += pieceClick;
            }
        }
        foreach (Transform piece in lampPieceParent.transform)
        {
            piece.gameObject.AddComponent<MouseEventSystem>().MouseEvent += lampPieceClicked;
        }
        alreadyClicked = new List<GameObject>();
    }

    private void lampPieceClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick && currentSelected != null && !alreadyClicked.Contains(target))
        {
            SpriteRenderer r = target.GetComponent<SpriteRenderer>();
            // Only fully transparent slots are still open; a filled slot is white and is ignored.
            if (r.color.a != 0)
                return;


            if (currentSelected.name == target.name)
            {
                Debug.Log("good click");
                sManager.Play(goodFXClip);
                alreadyClicked.Clear();
                r.color = Color.white;
                currentSelected.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.3F);
                currentSelected.transform.DOKill();
                currentSelected.transform.localScale = Vector3.one;
                currentSelected = null;
                foreach (Transform piece in lampPieceParent.transform)
                {
                    // Any outline slot not yet fully opaque means the lamp is incomplete, so play
                    // continues.
                    if (piece.gameObject.GetComponent<SpriteRenderer>().color.a != 1)
                        return;
                }
                goodEndEffect.gameObject.SetActive(true);
                // The win comes in effectDone when the particles finish; canClick stays false
                // meanwhile.
                goodEndEffect.ParticleSystemDone += effectDone;
                lampFull.SetActive(true);
                lampGrid.SetActive(false);
                canClick = false;
            }
            else
            {
                Debug.Log("bad click");
                sManager.Play(badFXClip);
                // Remembered so the same wrong slot costs no further life until the selection
                // changes.
                alreadyClicked.Add(target);
                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;
                    // Stopping every tween also ends the selected piece's endless pulse.
                    DOTween.KillAll();
                    die(0);
                }
            }
        }
    }

    private void effectDone(ParticleSystemEvent target)
    {
        Debug.Log("end game good");
        canClick = false;
        DOTween.KillAll();
        die(1);
    }

    /// <summary>
    /// Only fully opaque pieces can be picked, and placed pieces are faded to 0.3 alpha. Clicking
    /// the selected piece again deselects it.
    /// </summary>
    private void pieceClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (target.GetComponent<SpriteRenderer>().color.a != 1)
                return;
            sManager.Play(clickFXClip);
            if (currentSelected != null)
            {
                currentSelected.transform.DOKill();
                currentSelected.transform.localScale = Vector3.one;
            }
            alreadyClicked.Clear();
            if (currentSelected == target)
            {
                currentSelected = null;
            }
            else
            {
                currentSelected = null;
                currentSelected = target;
                currentSelected.transform.DOScale(new Vector3(1.1F, 1.1F, 1F), 0.3F).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            }
        }
    }

    private void moveDown(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick && currentPosition > 0)
        {
            sManager.Play(clickFXClip);
            currentPosition--;
            doScroll();
        }
    }

    private void moveUp(GameObject target, MouseEventType type)
    {

        if (type == MouseEventType.CLICK && canClick && currentPosition < allSets.childCount - 1)
        {
            sManager.Play(clickFXClip);
            currentPosition++;
            doScroll();
        }
    }

    /// <summary>
    /// Scrolling clears the selection and its pulse; canClick stays false until the 0.5 second move
    /// completes.
    /// </summary>
    private void doScroll()
    {
        if (currentSelected != null)
        {
            currentSelected.transform.DOKill();
            currentSelected.transform.localScale = Vector3.one;
            currentSelected = null;
        }
        canClick = false;
        allSets.transform.DOMove(new Vector3(allSets.transform.position.x, yStep * currentPosition, 0), 0.5f).OnComplete(() => canClick = true);
        displayArrows();
    }
    /// <summary>
    /// Arrows dim to half alpha at either end of the range; moveUp and moveDown separately refuse
    /// to go past it.
    /// </summary>
    private void displayArrows()
    {
        downArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        upArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        if (currentPosition == 0)
        {
            downArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5F);
        }
        if (currentPosition >= allSets.childCount - 1)
        {
            upArrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5F);
        }
    }
}
