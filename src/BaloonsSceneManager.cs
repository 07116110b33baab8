using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Sound;
using EduUtils.Animation;
using DG.Tweening;
using EduUtils.Result;

/*
 * This class manages a row of baloons. It generates baloons based on the type of the row and sets the row ready for display.
 * Each row has exactly one incorrect balloon; all the others are correct.
 * */
public class BaloonRow: MonoBehaviour
{
    /// <summary>
    /// The numeric values are used as level indices 0 to 3 in HorikBaloonPopper.
    /// </summary>
    public enum RowType : int { COLOR_DIF = 0, COLOR_SHAPE_DIF = 1, SHAPE_DIF = 2, NUMBER_DIF = 3 };
    public bool processed;
    public bool correctPopped;
    public RowType rowType;
    public ObjectSequence badBaloon;
    public ObjectSequence[] baloons, symbols;

    //sets the colors,symbols or numbers of each baloons in this row
    public void setCorrectAndWrong(int[] correct, int[] wrong)
    {
        switch (rowType)
        {
            case RowType.COLOR_DIF:
                setColors(correct[0], wrong[0]);
                break;
            case RowType.COLOR_SHAPE_DIF:
                setColorAndShape(correct[0], wrong[0], correct[1], wrong[1]);
                break;
            case RowType.SHAPE_DIF:
                setShape(correct[0], wrong[0]);
                break;
            case RowType.NUMBER_DIF:
                setNumber(correct[0], wrong[0]);
                break;
        }
        if (rowType == RowType.COLOR_DIF)
        {
            foreach (ObjectSequence s in symbols)
                s.gameObject.SetActive(false); //baloons without symbols are inactivated
        }
        else
            foreach (ObjectSequence s in symbols)
                s.gameObject.SetActive(true);
    }

    private void setColors(int correct, int wrong)
    {
        Randomizer rand = new Randomizer(baloons, false); // set a randomizer of this row's baloons
        int index = rand.getRandom(); // select a random baloon
        badBaloon = baloons[index]; //assign the incorrect baloon
        //loop on all baloons in this row, if_true sets the incorrect baloon colors, set the correct colors otherwise
        for (int i = 0; i < baloons.Length; i++)
            baloons[i].setCurrentChildIndex(i == index ? wrong : correct);
    }

    private void setShape(int correct, int wrong)
    {
        Randomizer rand = new Randomizer(baloons, false);
        // Balloon colors are drawn from all color children, so in shape and number rows color
        // carries no clue.
        Randomizer symbolRand = Randomizer.CreateRandomizer<EduUtils.GameUtil.RandomizerRules.SemiRandom>(baloons[0].children, false);
        int correctIndex = rand.getRandom(); // select the incorrect baloon
        for (int i = 0; i < baloons.Length; i++)
        {
            // Despite the name, correctIndex marks the position of the one wrong symbol.
            symbols[i].setCurrentChildIndex(i == correctIndex ? wrong : correct);
            baloons[i].setCurrentChildIndex(symbolRand.getRandom());
        }
        badBaloon = baloons[correctIndex];
    }

    private void setNumber(int correct, int wrong)
    {
        Randomizer rand = new Randomizer(baloons, false);
        Randomizer symbolRand = Randomizer.CreateRandomizer<EduUtils.GameUtil.RandomizerRules.SemiRandom>(baloons[0].children, false);
        int correctIndex = rand.getRandom();
        for (int i = 0; i < baloons.Length; i++)
        {
            symbols[i].setCurrentChildIndex(i == correctIndex ? wrong : correct);
            baloons[i].setCurrentChildIndex(symbolRand.getRandom());
        }
        badBaloon = baloons[correctIndex];
    }

    private void setColorAndShape(int correctColor, int wrongColor, int correctShape, int wrongShape)
    {
        Randomizer rand = new Randomizer(baloons, false);
        int index = rand.getRandom();
        for (int i = 0; i < baloons.Length; i++)
        {
            baloons[i].setCurrentChildIndex(i == index ? wrongColor : correctColor);
            symbols[i].setCurrentChildIndex(i == index ? wrongShape : correctShape);
        }
        badBaloon = baloons[index];
    }
}

public class HorikBaloonPopper : MainGameScript
{
    public LifeHUD lifeHUD; // contains life count data
    public AudioClip goodFX, badFX, popFX, fireFX;
    public BaloonRow baloonRowPrefab; // a baloon row prefab
    public float projectileReferenceSpeed=0.5f;
    public GameObject projectilePrefab,popEffectPrefab; // projectile (bullet) and baloon popeeffect has been assigened to this variable
    public int rowsPerLevel;
    public int currentLevel;// baloons game has 4 difficulty level: Color difference ,Color and Shape Difference, Shape difference and Number Difference
    private int askedThisLevel; //tracks the # of generated row for this level
    public float baloonRowStartX; // x position of this rows baloons 
    public float qInterval,baloonSpeed,stopBallonsXPos=2;
    private EduUtils.GameUtil.Randomizer goodColorRandom, goodShapeRandom, goodNumberRandom;
    private List<BaloonRow> activeRows= new List<BaloonRow>();
    public ObjectSequence horik;
    public Transform projectileSpawn;
    public bool canClick;
    private Coroutine shootingAnim;
    private bool stopedGenerating, willEnd;
    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, popFXClip,fireFXClip;
    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        goodFXClip =sManager.addSound(goodFX, "SFX");
        badFXClip =sManager.addSound(badFX, "SFX");
        popFXClip = sManager.addSound(popFX, "SFX");
        fireFXClip = sManager.addSound(fireFX, "SFX");

        goodColorRandom = new EduUtils.GameUtil.Randomizer(baloonRowPrefab.baloons[0].children, false);//goodColor --> Different colors
        // Symbol children are laid out with shapes first and numbers in the last five slots; this
        // range and the one below both depend on that ordering.
        goodShapeRandom = new EduUtils.GameUtil.Randomizer(0, baloonRowPrefab.symbols[0].children.Length - 6, false);//goodShape --> Different shapes
        // With 15 symbol children, numbers are drawn from 10 to 14, the last five entries.
        goodNumberRandom = new EduUtils.GameUtil.Randomizer(baloonRowPrefab.symbols[0].children.Length - 5, baloonRowPrefab.symbols[0].children.Length - 1, false);//goodNumber --> Different numbers
        canClick = true;
        InvokeRepeating("askQ", 0, qInterval); // generates a new baloon row every qInterval seconds
    }
    private void askQ()
    {
        
        // The count is taken before this row is made, so each level produces rowsPerLevel rows.
        if (askedThisLevel >= rowsPerLevel)
        {
            askedThisLevel = 0;
            currentLevel++;
            // RowType values double as level numbers, so once currentLevel passes NUMBER_DIF (3)
            // there is no row type left and generation stops for good.
            if (currentLevel >= (int)BaloonRow.RowType.NUMBER_DIF+1) // If currentlevel is greater than or equal to 4 stopsGeneratingRows
            {
                Debug.Log("sgould not ask more!");
                CancelInvoke("askQ");
                stopedGenerating = true;
                return;
            }
        }
        BaloonRow row = Instantiate(baloonRowPrefab);// generates a new baloon row with the current(row) difference conditions(color or shape)
        row.transform.position = new Vector3(baloonRowStartX,0,0);
        row.rowType = (BaloonRow.RowType)currentLevel; //set the row type according to the current level
        switch (row.rowType)
        {
            case BaloonRow.RowType.COLOR_DIF:
                setCorrectAndWrong(goodColorRandom, row);

                break;
            case BaloonRow.RowType.COLOR_SHAPE_DIF:
                // The color and shape pools each give two values per row, so each is refilled
                // separately when it drops below two.
                if (goodColorRandom.randomRule.getNumbersLeft() < 2) // if color randomumber < 2, reset. 
                    goodColorRandom.randomRule.Reset();
                if (goodShapeRandom.randomRule.getNumbersLeft() < 2) // if shape randomumber < 2, reset
                    goodShapeRandom.randomRule.Reset();
                int goodClr, badClr, goodShp, badShp;
                goodClr = goodColorRandom.getRandom(); // Get correct random color
                badClr = goodColorRandom.getRandom(); // get wrong random color
                goodShp = goodShapeRandom.getRandom();
                badShp = goodShapeRandom.getRandom(); // get wrong random shape
                // Same rule as the single-pool rows: the wrong color and wrong shape are kept from
                // coming up again after a refill.
                goodColorRandom.randomRule.removeBlock(badClr);// Deletes the chosen color and shape.
                goodShapeRandom.randomRule.removeBlock(badShp); //remove color and shape from list for not repeating later
                row.setCorrectAndWrong(new int[] { goodClr, goodShp }, new int[] { badClr, badShp });
                break;
            case BaloonRow.RowType.SHAPE_DIF:
                setCorrectAndWrong(goodShapeRandom, row);
                break;
            case BaloonRow.RowType.NUMBER_DIF:
                setCorrectAndWrong(goodNumberRandom, row);
                break;
        }
        askedThisLevel++;
        // The tween destroys the row at x = 11 whether or not it was solved; Update normally
        // removes it from activeRows earlier at stopBallonsXPos, which must stay below 11.
        row.transform.DOMoveX(11f, baloonSpeed/*  duration of moving across in seconds */).SetEase(Ease.Linear).OnComplete(() => { Destroy(row.gameObject); }); // dotween animation.
        activeRows.Add(row); //add the new baloon row to the active baloon row list
        //add mouse listeners to baloons for pop option
        foreach (ObjectSequence baloon in row.baloons)
            baloon.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += doBaloonClick;
    }

    private void doBaloonClick(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICKED && activeRows.Count > 0 && canClick)
        {
            // A balloon's direct parent must be its row, or the lookup returns null and the click
            // is ignored.
            BaloonRow row = target.transform.parent.gameObject.GetComponent<BaloonRow>(); // baloon's parent is a row.
            // Only the front row can be shot, which keeps activeRows[0] as the row Update checks
            // against the exit line.
            if (row == activeRows[0]) //if the clicked baloon is in the first active row then shoot it
                shootBaloon(target, row);
        }
    }

    private void shootBaloon(ObjectSequence targetBaloon, BaloonRow row)
    {
        //set horik position
        horik.transform.position = new Vector3(horik.transform.position.x, targetBaloon.transform.position.y, horik.transform.position.z);
        // set fire animation
        horik.setCurrentChildIndex(1);
        // if already set the fire animation it will be cancelled
        if (shootingAnim != null)
            StopCoroutine(shootingAnim);
        // play fire sound
        sManager.Play(fireFXClip);
        //create a new projectile 
        GameObject projectile = Instantiate(projectilePrefab);
        //set projectile initial position
        projectile.transform.position = projectileSpawn.position;
        //calculate the projectile travel time from its reference speed and the distance
        TimeCalculator tc = new TimeCalculator(10f, projectileReferenceSpeed);
        // Flight time comes from the distance between spawn and balloon, so far balloons take
        // longer to reach at the same speed.
        float distance = Vector3.Distance(projectileSpawn.position, targetBaloon.transform.position);
        //move projectile to the target with DOTween
        projectile.transform.DOMove(targetBaloon.transform.position, tc.calcTime(distance)).SetEase(Ease.Linear).OnComplete(() => { Destroy(projectile); doPop(targetBaloon, row); });
        // set the horik shoot animation
        shootingAnim = StartCoroutine(doShootAnim(targetBaloon, row));
        // if clicked baloon was the incorrect baloon then set true and remove from the active list
        if (targetBaloon == row.badBaloon)
        {
            // The row leaves activeRows right away, before the projectile lands, so it cannot lose
            // a life by crossing the exit line while the bullet is in flight, and the next row can
            // be targeted at once.
            row.correctPopped = true;
            activeRows.Remove(row);
        }
        Debug.Log("shoot start!");
    }

    //pop the targed baloon and check it is correct or not
    private void doPop(ObjectSequence targetBaloon, BaloonRow row)
    {
        sManager.Play(popFXClip); //play pop audio
        // The row reference held by the projectile callback is used here even though the row is
        // already out of activeRows after a correct hit.
        if (targetBaloon == row.badBaloon) //if correct baloon is clicked
        {
            /* Correct baloon is clicked */
            Debug.Log("good pop!");
            sManager.Play(goodFXClip);
            //all the baloons in this row destroyed with an animation VFX
            foreach (ObjectSequence baloon in row.baloons)
                if (baloon.gameObject.activeSelf)
                    Instantiate(popEffectPrefab, baloon.transform.position, Quaternion.identity);
            // Destroying the row here kills it before its move tween ends; the tween's own Destroy
            // is then a second call on the same object.
            Destroy(row.gameObject);

        }
        else
        {
            /* Incorrect baloon is clicked! */
            Debug.Log("bad pop!");
            sManager.Play(badFXClip);// play incorrect audio
            Instantiate(popEffectPrefab, targetBaloon.transform.position, Quaternion.identity); //play pop VFX
            // A wrong balloon is only hidden, not destroyed, so the row keeps its layout and the
            // pop effects loop skips it through activeSelf.
            targetBaloon.gameObject.SetActive(false); // the incorrect baloon only destoyed

            /* When you click on the wrong balloon, lifehud.decreaselifes will be triggered and 1 life will be reduced.*/
            if (lifeHUD.decreaseLifes() == 0)
            {
                // On the last life every repeating call and tween is stopped so no further rows
                // spawn or move after die(0).
                canClick = false;
                willEnd = true;
                CancelInvoke();
                DOTween.KillAll();
                die(0);
            }
        }
    }

    //set the horik shooting animation
    IEnumerator doShootAnim(ObjectSequence targetBaloon, BaloonRow row)
    {
        horik.setCurrentChildIndex(1);
        yield return new WaitForSeconds(.5f);
        if (targetBaloon == row.badBaloon)
        {
            horik.setCurrentChildIndex(0);
        }
        else
        {
            horik.setCurrentChildIndex(2);
            yield return new WaitForSeconds(.5f);
            horik.setCurrentChildIndex(0);
        }
    }

    //use a randomizer to set correct and wrong sprites of a row
    private void setCorrectAndWrong(EduUtils.GameUtil.Randomizer randomizerToUse, BaloonRow target)
    {
        // Two distinct values are drawn next, so the pool is refilled when fewer than two remain;
        // otherwise good and bad could not both be drawn.
        if (randomizerToUse.randomRule.getNumbersLeft() < 2)
            randomizerToUse.randomRule.Reset();
        int good = randomizerToUse.getRandom(), bad = randomizerToUse.getRandom();
        // Only the wrong value is removed for good, so a value shown as the odd one out is not
        // picked again once the pool is refilled.
        randomizerToUse.randomRule.removeBlock(bad);
        target.setCorrectAndWrong(new int[] { good }, new int[] { bad });
        /* 
         * good or new int[] { good } ==> Correct baloon
         * bad or new int[] { bad } ==> wrong baloon
        */
    }

    //monitor the first row's x position, if it passes the control point without being solved, a life is lost
    private void Update()
    {
        if (activeRows.Count > 0)
        {
            // A row reaching stopBallonsXPos counts as a miss and costs one life; only the front
            // row needs checking since rows move at the same speed in spawn order.
            if (activeRows[0].transform.position.x >= stopBallonsXPos) //balon passed the control point without a click
            {
                foreach (ObjectSequence baloon in activeRows[0].baloons)
                    if (baloon.gameObject.activeSelf)
                        Instantiate(popEffectPrefab, baloon.transform.position, Quaternion.identity);
                Destroy(activeRows[0].gameObject);
                activeRows.RemoveAt(0); //the row is removed (all balloons on the row will be deleted)
                Debug.Log("bad exit!");// play audio(bad)
                sManager.Play(badFXClip);
                if (lifeHUD.decreaseLifes() == 0) //if all lives used game over
                {
                    canClick = false;
                    willEnd = true;
                    CancelInvoke();
                    DOTween.KillAll();
                    die(0);
                }
            }
        }
        else if (stopedGenerating && !willEnd)
        {
            /* active row count = 0 means user done the task */
            willEnd = true;
            Invoke("doEndGameGood", 1);
        }
    }

    private void doEndGameGood()
    {
        Debug.Log("end game good!");
        DOTween.KillAll();
        canClick = false;
        die(1);
    }
}
