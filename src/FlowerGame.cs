/*
 * Runs rounds of a matching game in which smallFlower holds a random target and the player builds
 * bigFlower in three stages: flower, then paper, then bow. Each option click stores the clicked
 * option's child index through setters[currentStage], advances the stage and redraws the options.
 * After the third stage the check button turns opaque, and a click compares the three indices. A
 * match advances the level, while a mismatch costs a life and restarts the build, or ends the game
 * when no lives remain.
 */
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;

public class FlowerGame : MainGameScript
{
    #region PUBLIC
    public LifeHUD lifeHUD;

    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;

    public ObjectSequence[] flowers;

    public ObjectSequence[] bows;

    public ObjectSequence[] papers;

    public FlowerSet bigFlower;
    public FlowerSet smallFlower;

    public SpriteRenderer checkBtn;
    public ObjectSequence character;

    public ParticleSystemCleaner goodEffectPrefab;

    private bool canClick;
    private int currentStage;
    #endregion

    #region PRIVATE
    /// <summary>
    /// Option groups in stage order (flowers, papers, bows); setters and elementRandoms must list
    /// their entries in this same order.
    /// </summary>
    ObjectSequence[][] elements;

    /// <summary>
    /// Each range comes from the first option's children and is applied to every option in that
    /// group.
    /// </summary>
    Randomizer flowerRandom;
    Randomizer bowRandom;
    Randomizer paperRandom;
    /// <summary>
    /// Picks which option slot shows the correct piece; it is recreated each time resetBigFlower
    /// runs.
    /// </summary>
    Randomizer goodElementRandom;

    PropSetter[] setters;
    Randomizer[] elementRandoms;

    /// <summary>
    /// Current round, also used as the character child to show; the game ends when it reaches the
    /// character's child count.
    /// </summary>
    int level;

    /// <summary>
    /// Lets the stage index select which bigFlower property gets set.
    /// </summary>
    private delegate void PropSetter(int value);

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;

    #endregion

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip  = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");

        foreach (ObjectSequence flower in flowers)
        {
            SequenceMouseEvent mEvent = flower.gameObject.AddComponent<SequenceMouseEvent>();
            mEvent.MouseEvent += doElementClick;
        }

        foreach (ObjectSequence bow in bows)
        {
            SequenceMouseEvent mEvent = bow.gameObject.AddComponent<SequenceMouseEvent>();
            mEvent.MouseEvent += doElementClick;
        }

        foreach (ObjectSequence paper in papers)
        {
            SequenceMouseEvent mEvent = paper.gameObject.AddComponent<SequenceMouseEvent>();
            mEvent.MouseEvent += doElementClick;
        }
        
        MouseEventSystem cEvent = checkBtn.gameObject.AddComponent<MouseEventSystem>();
        cEvent.MouseEvent += doCheckClick;

        elements = new ObjectSequence[][] { flowers, papers, bows };
        setters = new PropSetter[] { bigFlower.setFlowerIndex, bigFlower.setPaperIndex, bigFlower.setBowIndex };

        flowerRandom = new Randomizer(flowers[0].children);
        bowRandom = new Randomizer(bows[0].children);
        paperRandom = new Randomizer(papers[0].children);

        elementRandoms = new Randomizer[] { flowerRandom, paperRandom, bowRandom };

        putQ();
    }

    private void doCheckClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            // Alpha is exactly 1 only after displayOptions passes the last stage; putQ and this
            // handler set it to 0.5, so each built bouquet is checked once.
            if (checkBtn.color.a == 1.0f)
            {
                checkBtn.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                canClick = false;
                if ((bigFlower.flowerIndex == smallFlower.flowerIndex) && (bigFlower.paperIndex == smallFlower.paperIndex) && (bigFlower.bowIndex == smallFlower.bowIndex))
                {
                    Debug.Log("Good flower");
                    sManager.Play(goodFXClip);
                    ParticleSystemCleaner sysCleaner = GameObject.Instantiate(goodEffectPrefab, bigFlower.transform.position, Quaternion.identity);
                    sysCleaner.ParticleSystemDone += goodEffectDone;
                } else
                {
                    Debug.Log("Bad flower");
                    sManager.Play(badFXClip);
                    if (lifeHUD.decreaseLifes() == 0)
                    {
                        Debug.Log("END GAME BAD");
                        canClick = false;
                        die(0);
                    } else
                    {
                        // ResetGame is invoked by name after 1.5 s. The target in smallFlower
                        // stays the same, and only bigFlower is cleared.
                        Invoke("ResetGame", 1.5f);
                    }
                }
            }
        }
    }

    void ResetGame()
    {
        currentStage = 0;
        resetBigFlower();
        displayOptions();
        canClick = true;
    }

    private void goodEffectDone(ParticleSystemEvent target)
    {
        level++;
        putQ();
    }

    private void doElementClick(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                sManager.Play(clickFXClip);
                // For example, at stage 1 a click on a paper option showing child 3 calls
                // bigFlower.setPaperIndex(3).
                setters[currentStage]((int)target.CurrentChildIndex);
                currentStage++;
                displayOptions();
            }
        }
    }
    
    private void putQ()
    {
        // For example, with 5 character children, levels 0 to 4 are played and level 5 ends the
        // game with die(1).
        if (level >= character.children.Length)
        {
            Debug.Log("end game good!");
            die(1);
            return;
        }
        character.setCurrentChildIndex(level);
        checkBtn.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        resetBigFlower();
        smallFlower.flowerIndex = flowerRandom.getRandom();
        smallFlower.bowIndex = bowRandom.getRandom();
        smallFlower.paperIndex = paperRandom.getRandom();

        currentStage = 0;
        displayOptions();
        
        canClick = true;
    }

    /// <summary>
    /// Hides the three bigFlower parts; each FlowerSet setter reactivates its part when it is
    /// chosen.
    /// </summary>
    private void resetBigFlower()
    {
        goodElementRandom = new Randomizer(flowers);

        bigFlower.flowers.gameObject.SetActive(false);
        bigFlower.bow.gameObject.SetActive(false);
        bigFlower.paper.gameObject.SetActive(false);
    }

    private void displayOptions()
    {
        foreach (ObjectSequence[] seqGroup in elements)
        {
            foreach (ObjectSequence seque in seqGroup)
            {
                seque.gameObject.SetActive(false);
            }
        }

        // Past the last stage all options stay hidden and the check button turns opaque, which
        // enables doCheckClick.
        if (currentStage >= elements.Length)
        {
            checkBtn.color = Color.white;
            Debug.Log("Reached end of flower!");
            return;
        }

        ObjectSequence[] elementToUse = elements[currentStage];
        Randomizer eleRandom = elementRandoms[currentStage];
        // The stage randomizer's last block is treated as the correct piece: the chosen slot shows
        // it, and the other slots draw from the same Min to Max range with that value blocked.
        Randomizer wrongEleRandom = new Randomizer(eleRandom.Min, eleRandom.Max);
        wrongEleRandom.randomRule.addBlock(eleRandom.randomRule.getLastBlock());

        ObjectSequence goodElement = elementToUse[goodElementRandom.getRandom()];

        foreach(ObjectSequence seque in elementToUse)
        {
            seque.gameObject.SetActive(true);

            if (seque == goodElement)
            {
                seque.setCurrentChildIndex(eleRandom.randomRule.getLastBlock());
            } else
            {
                seque.setCurrentChildIndex(wrongEleRandom.getRandom());
            }
        }
    }
}
