/*
 * Runs a candy-painting game in which the player loads a brush from a paint pot, paints a candy
 * with one colour or a mix of two, and places it on a plate. A guided tutorial runs first: each
 * step's handler unsubscribes itself and subscribes the next target, moving the helping hand along
 * with it. After the tutorial, StartNormalGame attaches the real handlers, and a set of flags
 * enforces the order paint, candy, optional second paint and candy, then plate. The game ends with
 * a success once every plate slot is filled.
 */
using System.Collections.Generic;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Result;
using EduUtils.Visual;
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using EduUtils.Contest;
using EduUtils.Sound;

public class PaintCandies : MainGameScript
{
    public AudioClip goodFX, clickFX;
    public ParticleSystemCleaner goodEffectPrefab;
    public HelpingHandController helpingHand;
    /// <summary>
    /// Caps how many paints one candy can receive; PaintClicked ignores clicks once
    /// paintClicksCount reaches it, so with 2 a candy is either one colour or a mix of two.
    /// </summary>
    public int maxPaintClicks = 2;
    public bool canPaintClick = true;
    public GameObject[] paints;
    public SpriteRenderer[] paintRenderers;
    public ObjectSequence[] candies;
    public Transform[] candiesOnPlatePositions;
    public GameObject plate;
    public ObjectSequence brush;
    /// <summary>
    /// canPaintClick, canCandyClick and canPlateClick gate the click order; each handler clears its
    /// own flag and sets the next, while canClick gates the whole normal game.
    /// </summary>
    public bool canClick, canCandyClick, canPlateClick;
    bool isEnd;
    /// <summary>
    /// Index of the next free plate slot; the tutorial candy takes slot 0, so the normal game
    /// starts filling from 1.
    /// </summary>
    int candyOnPlateIndex;
    /// <summary>
    /// -1 means no candy has been chosen in the current round; the first CandyClicked sets it and
    /// PlateClicked resets it.
    /// </summary>
    int coloredCandyIndex = -1;
    int paintClicksCount;
    /// <summary>
    /// Paints already used in this round, so the same pot cannot be applied twice to one candy; it
    /// is recreated for each new candy.
    /// </summary>
    List<GameObject> alreadyClicked;
    SoundManager sManager;
    SoundClip goodFXClip, clickFXClip;

    // FIRST STEP IS THE TUTORIAL, FOLLOWED BY THE NORMAL GAME

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip = sManager.addSound(goodFX,"SFX");
        clickFXClip = sManager.addSound(clickFX,"SFX");

        // Only the first paint listens at the start; the tutorial chain adds every later listener
        // one step at a time.
        paints[0].GetOrAddComponent<MouseEventSystem>().MouseEvent += TutorialPart0Click;
        StartTutorial();
    }

    void StartTutorial()
    {
        helpingHand.StartClickAnimation(paints[0].transform.position);
    }
#region tutorial
    void TutorialPart0Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED)
        {
            sManager.Play(clickFXClip);
            paints[0].GetComponent<MouseEventSystem>().MouseEvent -= TutorialPart0Click;

            brush.setCurrentChildIndex(1); //yellow brush

            // Half alpha marks a paint as used; StartNormalGame and PlateClicked restore full
            // alpha.
            paintRenderers[0].color = new Color(paintRenderers[0].color.r, paintRenderers[0].color.g, paintRenderers[0].color.b, 0.5f);
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(candies[0].transform.position);
            candies[0].gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += TutorialPart1Click;
        }
    }
    void TutorialPart1Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED)
        {
            sManager.Play(clickFXClip);
            candies[0].gameObject.GetComponent<MouseEventSystem>().MouseEvent -= TutorialPart1Click;
            candies[0].setCurrentChildIndex(1); // yellow candy
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(paints[1].transform.position);
            paints[1].GetOrAddComponent<MouseEventSystem>().MouseEvent += TutorialPart2Click;

        }
    }
    void TutorialPart2Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED)
        {
            sManager.Play(clickFXClip);
            paints[1].GetComponent<MouseEventSystem>().MouseEvent -= TutorialPart2Click;
            brush.setCurrentChildIndex(2); //red brush

            paintRenderers[1].color = new Color(paintRenderers[1].color.r, paintRenderers[1].color.g, paintRenderers[1].color.b, 0.5f);
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(candies[0].transform.position);

            candies[0].gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += TutorialPart3Click;
        }
    }
    void TutorialPart3Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED)
        {
            sManager.Play(clickFXClip);
            candies[0].gameObject.GetComponent<MouseEventSystem>().MouseEvent -= TutorialPart3Click;
            // Child 6 is the same yellow-and-red result that CandyClicked produces in the normal
            // game.
            candies[0].setCurrentChildIndex(6); //yellow and red mixed
            helpingHand.StopClickAnimation();
            helpingHand.StartClickAnimation(plate.transform.position);
            plate.GetOrAddComponent<MouseEventSystem>().MouseEvent += TutorialPart4Click;
        }
    }
    void TutorialPart4Click(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED)
        {
            sManager.Play(goodFXClip);
            Instantiate(goodEffectPrefab, target.transform.position, Quaternion.identity);
            plate.GetComponent<MouseEventSystem>().MouseEvent -= TutorialPart4Click;
            helpingHand.StopClickAnimation();
            Destroy(helpingHand.gameObject);
            // The tutorial candy is placed in the first plate slot before the normal game starts.
            candies[0].transform.position = candiesOnPlatePositions[candyOnPlateIndex].position;
            candyOnPlateIndex++;
            StartNormalGame();
        }
    }
#endregion
    void StartNormalGame()
    {
        // Restores the paints dimmed during the tutorial.
        foreach (SpriteRenderer rend in paintRenderers)
            if (rend.color.a != 1)
                rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, 1);
        foreach (GameObject p in paints)
            p.GetOrAddComponent<MouseEventSystem>().MouseEvent += PaintClicked;
        // Starts at 1 because candies[0] was painted and plated in the tutorial, so it gets no
        // normal-game listener.
        for (int i = 1; i < candies.Length; i++)
        {
            candies[i].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += CandyClicked;
        }
        plate.GetOrAddComponent<MouseEventSystem>().MouseEvent += PlateClicked;
        brush.setCurrentChildIndex(0);
        putQ();
    }

    void putQ()
    {
        alreadyClicked = new List<GameObject>();
        canClick = true;
    }

#region plate click
    void PlateClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED && canClick && canPlateClick)
        {
            sManager.Play(goodFXClip);

            // coloredCandyIndex is set here, because canPlateClick only becomes true after
            // CandyClicked has chosen a candy.
            candies[coloredCandyIndex].transform.position = candiesOnPlatePositions[candyOnPlateIndex].position;
            candyOnPlateIndex++;
            candies[coloredCandyIndex].gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= CandyClicked;
            Instantiate(goodEffectPrefab, target.transform.position, Quaternion.identity);
            //if the plate is full, finish the game
            if (candyOnPlateIndex >= candiesOnPlatePositions.Length)
            {
                Debug.Log("END GAME GOOD");
                canClick = false;
                foreach (GameObject p in paints)
                    p.GetComponent<MouseEventSystem>().MouseEvent -= PaintClicked;
                plate.GetComponent<MouseEventSystem>().MouseEvent -= PlateClicked;
                die(1);
                return;
            }

            // Resets the round for the next candy: only paint clicks are allowed, the brush is
            // emptied and the paints become fully visible and usable again.
            canPlateClick = false;
            canCandyClick = false;
            canPaintClick = true;
            brush.setCurrentChildIndex(0);
            coloredCandyIndex = -1;
            paintClicksCount = 0;
            foreach (SpriteRenderer rend in paintRenderers)
                if (rend.color.a != 1)
                    rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, 1);
            alreadyClicked = new List<GameObject>();
        }
    }
#endregion
#region candy click
    void CandyClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED && canClick && canCandyClick)
        {
            int index = System.Array.IndexOf(candies, target);
            // The first candy clicked locks the round to it; clicks on other candies are ignored
            // until it is plated.
            if (coloredCandyIndex == -1)
                coloredCandyIndex = index;
            else if (index != coloredCandyIndex)
                return;
            sManager.Play(clickFXClip);
            // Brush children 1 to 3 are yellow, red and blue, and candy children use the same
            // numbering, so after the first paint the candy simply takes the brush index.
            int brushIndex = (int)brush.CurrentChildIndex;
            // After the first paint, painting is re-enabled so a second colour can be mixed;
            // canPlateClick also becomes true below, so a single-colour candy can be plated as it
            // is.
            if (paintClicksCount == 1) //First paint on the candy
                canPaintClick = true;
            else if (candies[coloredCandyIndex].CurrentChildIndex == 1) //Candy is yellow
            {
                if (brush.CurrentChildIndex == 2) //Red click
                    brushIndex = 6;
                else if (brush.CurrentChildIndex == 3) //Blue click
                    brushIndex = 4;
            }
            else if (candies[coloredCandyIndex].CurrentChildIndex == 2) //Candy is red
            {
                if (brush.CurrentChildIndex == 1) //Yellow click
                    brushIndex = 6;
                else if (brush.CurrentChildIndex == 3) //Blue click
                    brushIndex = 5;
            }
            else //Candy is blue
            {
                if (brush.CurrentChildIndex == 1) //Yellow click
                    brushIndex = 4;
                else if (brush.CurrentChildIndex == 2) //Red click
                    brushIndex = 5;
            }
            candies[coloredCandyIndex].setCurrentChildIndex(brushIndex);

            canCandyClick = false;
            canPlateClick = true;
        }
    }
    #endregion
#region paint click
    void PaintClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED && canClick && canPaintClick && !alreadyClicked.Contains(target))
        {
            if (paintClicksCount >= maxPaintClicks)
                return;
            int index = System.Array.IndexOf(paints, target);
            // The second paint cannot be the colour already on the brush; index + 1 converts the
            // pot's array position to the brush's child index.
            if (paintClicksCount == 1 && (index + 1 == brush.CurrentChildIndex))
                return;
            sManager.Play(clickFXClip);
            canPaintClick = false;
            paintClicksCount++;
            // Brush child 0 is the empty brush shown after plating, so pot i maps to brush child i
            // + 1.
            brush.setCurrentChildIndex(index + 1);
            canCandyClick = true;
            paintRenderers[index].color = new Color(paintRenderers[index].color.r, paintRenderers[index].color.g, paintRenderers[index].color.b, 0.5f);
            alreadyClicked.Add(target);
        }
    }
    #endregion
    void Update()
    {
        // set brush position to the mouse location
        if (isEnd)
            return;
        // The screen position is converted to world space and z is zeroed, so the brush stays on
        // the 2D plane instead of sitting at the camera's depth.
        Vector3 mousePos = EduUtils.Common.EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0;
        brush.transform.position = mousePos;
    }
}
