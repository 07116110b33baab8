/*
 * Runs a round-based matching game in which each round gives every box a random shape, scatters
 * asked+1 loose shapes copied from randomly picked boxes, and the player pairs a box with a
 * same-index shape by clicking both. Start registers sounds and box click handlers, then calls
 * putQ. Box and shape clicks each update one selection and call checkSelection, which scores the
 * pair once both are set. A match flies the box onto the shape and destroys the shape; when none
 * remain, cleanAndAsk restores the boxes and calls putQ again. Misses cost a life, and die
 * receives 0 at no lives or 1 after toAsk rounds.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShapeMatcher : MainGameScript
{

    public LifeHUD lifeHUD;

    /// <summary>
    /// Minimum distance between spawned shape centres; generateShape keeps drawing positions until
    /// this holds against every shape already placed.
    /// </summary>
    public float minimumRangeBetweenShapes = 0.95f;
    /// <summary>
    /// Number of rounds; the round with asked = n spawns n+1 shapes, so the default 4 gives rounds
    /// of 1, 2, 3 and 4 shapes.
    /// </summary>
    public int toAsk = 4;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public ObjectSequence shapePrefab;
    public ParticleSystemCleaner goodEffectPrefab;

    public ObjectSequence[] boxes;
    public Transform upperSpawnLimit;
    public Transform lowerSpawnLimit;

    private ObjectSequence selectedBox;
    private ObjectSequence selectedShape;

    private bool canClick;
    private int asked;
    private List<ObjectSequence> generatedShapes; //to show up in game

    /// <summary>
    /// Indices come from boxes[0]'s children but are applied to every box, and matching compares
    /// them with shapePrefab's indices, so all these sequences must list shapes in the same order.
    /// </summary>
    private Randomizer boxShapeRandom;

    /// <summary>
    /// Box positions captured at round start; cleanAndAsk moves boxes back here after matched ones
    /// have flown to their shapes.
    /// </summary>
    private Vector3[] originalPositions;

    private Randomizer boxRandom;

    /// <summary>
    /// First child of each matched box this round, hidden when its move ends and re-enabled by
    /// cleanAndAsk.
    /// </summary>
    private List<GameObject> selectedBoxesChild0;

    /// <summary>
    /// Boxes already matched this round; boxClick ignores clicks on them.
    /// </summary>
    private List<ObjectSequence> usedBoxes;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        originalPositions = new Vector3[boxes.Length];

        boxShapeRandom = new Randomizer(boxes[0].children, false);

        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += boxClick;
        }

        boxRandom = new Randomizer(boxes, false);

        putQ();
    }

    private void putQ()
    {
        if (asked < toAsk)
        {
            usedBoxes = new List<ObjectSequence>();

            selectedBoxesChild0 = new List<GameObject>();

            for (int i = 0; i < boxes.Length; i++)
            {
                ObjectSequence box = boxes[i];

                box.setCurrentChildIndex(boxShapeRandom.getRandom(false));
                originalPositions[i] = box.transform.position;
            }


            boxShapeRandom.randomRule.Reset();

            generatedShapes = new List<ObjectSequence>();

            // Runs asked+1 times, since asked is incremented only afterwards: with asked = 2,
            // three shapes spawn, each copying the shape index of a box drawn from boxRandom.
            for (int x = 0; x <= asked; ++x)
            {
                generateShape(boxes[boxRandom.getRandom(false)].CurrentChildIndex);
            }

            boxRandom.randomRule.Reset();

            asked++;

            canClick = true;
        }
        else
        {
            canClick = false;

            Debug.Log("end game good!");
            die(1);
        }
    }

    private void generateShape(uint shapeIndex)
    {
        ObjectSequence shape = Instantiate(shapePrefab);

        shape.setCurrentChildIndex(shapeIndex);

        bool coordinationSet = false;
        Vector3 coords = Vector3.zero;
        // Rejection sampling inside the rectangle spanned by the two spawn limits; the first shape
        // of a round is accepted at once because generatedShapes is empty.
        while (!coordinationSet)
        {
            coords.x = Random.Range(upperSpawnLimit.position.x, lowerSpawnLimit.position.x);
            coords.y = Random.Range(upperSpawnLimit.position.y, lowerSpawnLimit.position.y);

            coordinationSet = true;

            foreach (ObjectSequence shapeBefore in generatedShapes)
            {
                if (Vector3.Distance(shapeBefore.transform.position, coords) < minimumRangeBetweenShapes)
                {
                    coordinationSet = false;
                }
            }
        }
        shape.transform.position = coords;

        // The handler sits on the active child, so shapeClick reaches the owning ObjectSequence
        // through the target's parent.
        shape.CurrentChild.AddComponent<MouseEventSystem>().MouseEvent += shapeClick;

        generatedShapes.Add(shape);
    }

    private void shapeClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MouseDown && canClick)
        {
            sManager.Play(clickFXClip);

            ObjectSequence parent = target.transform.parent.GetComponent<ObjectSequence>();

            // Clicking the already selected shape deselects it by restoring the white tint,
            // without checking the pair.
            if (selectedShape == parent)
            {
                target.GetComponent<SpriteRenderer>().color = Color.white;
                selectedShape = null;
                return;
            }

            if (selectedShape != null)
            {
                selectedShape.CurrentChild.GetComponent<SpriteRenderer>().color = Color.white;
                selectedShape = null;
            }

            target.GetComponent<SpriteRenderer>().color = Color.black;

            selectedShape = parent;

            checkSelection();
        }
    }

    private void boxClick(ObjectSequence target, MouseEventType type)
    {
        // Matched boxes stay clickable objects but are filtered out here for the rest of the
        // round.
        if (type == MouseEventType.MouseDown && canClick && !usedBoxes.Contains(target))
        {
            sManager.Play(clickFXClip);

            if (selectedBox == target)
            {
                target.transform.DOKill();
                target.transform.localScale = Vector3.one;

                selectedBox = null;
                return;
            }

            if (selectedBox != null)
            {
                selectedBox.transform.DOKill();
                selectedBox.transform.localScale = Vector3.one;
            }

            selectedBox = target;

            // Infinite yoyo pulse marks the selected box; every deselection pairs DOKill with a
            // reset to scale one.
            target.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.5f)
                .SetEase(Ease.InOutCubic)
                .SetLoops(-1, LoopType.Yoyo);

            checkSelection();
        }
    }

    private void checkSelection()
    {
        if (selectedBox != null && selectedShape != null)
        {
            // Box and shape match only when their sequences show the same child index.
            if (selectedBox.CurrentChildIndex != selectedShape.CurrentChildIndex)
            {
                Debug.Log("bad click");

                sManager.Play(badFXClip);

                selectedBox.transform.DOKill();
                selectedBox.transform.localScale = Vector3.one;
                selectedBox = null;

                selectedShape.CurrentChild.GetComponent<SpriteRenderer>().color = Color.white;
                selectedShape = null;


                if (lifeHUD.decreaseLifes() == 0)
                {
                    Debug.Log("END GAME BAD");
                    canClick = false;

                    // Stops every running tween, including the selection pulse, before ending the
                    // game.
                    DOTween.KillAll();

                    die(0);
                }
            }
            else
            {
                // Clicks stay blocked until the move tween completes, so a second pair can't be
                // scored mid-flight.
                canClick = false;

                usedBoxes.Add(selectedBox);

                Instantiate(goodEffectPrefab, selectedShape.transform.position, Quaternion.identity);

                selectedBox.transform.DOKill();
                selectedBox.transform.localScale = Vector3.one;

                Tweener moveTween = selectedBox.transform.DOMove(selectedShape.transform.position, 1f);

                // These locals keep the completion delegates bound to this box, since selectedBox
                // and selectedShape are cleared below before the tween ends.
                GameObject selectedBoxChild0 = selectedBox.transform.GetChild(0).gameObject;
                SpriteRenderer selectedBoxRenderer = selectedBox.CurrentChild.GetComponent<SpriteRenderer>();
                selectedBoxesChild0.Add(selectedBoxChild0);

                generatedShapes.Remove(selectedShape);
                Destroy(selectedShape.gameObject);

                Debug.Log("good click");
                sManager.Play(goodFXClip);

                // Zero after the removal means this was the round's last shape, so completion
                // starts the next round instead of re-enabling clicks.
                if (generatedShapes.Count == 0)
                {
                    moveTween.OnComplete(delegate ()
                    {
                        selectedBoxChild0.SetActive(false);
                        // Lowered sorting order keeps the parked box behind other sprites;
                        // cleanAndAsk raises it back to 2.
                        selectedBoxRenderer.sortingOrder = 0;
                        StartCoroutine(cleanAndAsk());
                    });
                }
                else
                {
                    moveTween.OnComplete(delegate ()
                    {
                        selectedBoxChild0.SetActive(false);
                        selectedBoxRenderer.sortingOrder = 0;
                        canClick = true;
                    });
                }

                selectedBox = null;
                selectedShape = null;
            }
        }
    }

    private IEnumerator cleanAndAsk()
    {
        // The one-second pause lets the last move and effect show before boxes snap back.
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < boxes.Length; i++)
        {
            ObjectSequence box = boxes[i];
            box.transform.position = originalPositions[i];

            SpriteRenderer boxRenderer = box.CurrentChild.GetComponent<SpriteRenderer>();

            if (boxRenderer.sortingOrder != 2)
            {
                boxRenderer.sortingOrder = 2;
            }
        }

        foreach (GameObject childToOpen in selectedBoxesChild0)
        {
            childToOpen.SetActive(true);
        }

        // Called after all boxes are back at originalPositions, so putQ records the same positions
        // again before starting the next round or ending with die(1).
        putQ();
    }
}
