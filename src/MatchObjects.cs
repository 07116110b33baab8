/*
 * Runs a matching quiz: mainObject shows a random object in a random form, and the player must
 * click the one slot in otherObjects that shows the same object in the same form. putQ fills the
 * slots, and OtherObjectClicked compares the clicked slot's two child indices with goodObjectIndex
 * and goodObjectFormIndex. A correct pick moves mainObject onto the slot, and MoveDone and
 * GoodEffectDone then start the next round. Each wrong slot costs one life; running out of lives
 * ends with die(0), and completing toAsk rounds ends with die(1).
 */
using System.Collections.Generic;
using EduUtils.GameUtil;
using EduUtils.Interface;
using UnityEngine;
using EduUtils.Sound;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;

public class MatchObjects : MainGameScript
{
    public LifeHUD lifeHUD;
    /// <summary>
    /// Rounds to play before the game ends with die(1).
    /// </summary>
    public int toAsk = 5;
    public float timeCalcSpeed = 0.1f;
    
    public AudioClip goodFX;
    public AudioClip badFX;
    public AudioClip clickFX;
    
    
    public ParticleSystemCleaner goodEffectPrefab;
    public ObjectSequence mainObject;
    public ObjectSequence[] otherObjects;
    public ObjectSequence[] otherObjectBackgrounds;
    /// <summary>
    /// Each slot's content is tinted with colors[its background's current child index], so there
    /// must be an entry for every background child.
    /// </summary>
    public Color[] colors;
    private int asked;
    private Randomizer rndObject;
    private Randomizer rndBackground;
    public bool canClick;
    private int goodObjectIndex;
    private int goodObjectFormIndex;
    /// <summary>
    /// Slots already picked wrongly this round; recreated in putQ, so a slot costs at most one life
    /// per round.
    /// </summary>
    private List<ObjectSequence> alreadyClicked;
    private Vector3 mainObjectInitialPosition;
    private TimeCalculator timeCalc;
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
        
        
        foreach (ObjectSequence oS in otherObjects)
        {
            // otherObjects and otherObjectBackgrounds are used with the same index i throughout,
            // so the two arrays must line up.
            oS.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += OtherObjectClicked;
        }
        rndObject = new Randomizer(mainObject.children, false);
        // Indices drawn here are applied to every background, so each background needs at least as
        // many children as the first one.
        rndBackground = new Randomizer(otherObjectBackgrounds[0].children, false);
        mainObjectInitialPosition = mainObject.transform.position;
        timeCalc = new TimeCalculator(1f, timeCalcSpeed);
        
        putQ();
    }
    //doğru şık seçilirse, yanlış şık seçilirse için yapılacaklar
    private void OtherObjectClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_UP && canClick)
        {
            if (!alreadyClicked.Contains(target))
            {
                ObjectSequence background = target;
                // The slot's current child index is the object shown, and that child's own current
                // child index is the form; both must match the round's answer.
                uint selectedObjectIndex =background.CurrentChildIndex;
                ObjectSequence backgroundObject = background.CurrentChild.GetComponent<ObjectSequence>();
                int selectedObjectFormIndex = (int)backgroundObject.CurrentChildIndex;
                if (selectedObjectIndex == goodObjectIndex && selectedObjectFormIndex == goodObjectFormIndex)
                {
                    canClick = false;
                    Debug.Log("GOOD CLICK");
                    sManager.Play(clickFXClip);
                    // A correct pick hides every other slot along with its background and moves
                    // mainObject onto the chosen one; MoveDone runs when it arrives.
                    for (int i = 0; i < otherObjects.Length; i++)
                    {
                        if (otherObjects[i] != target)
                        {
                            otherObjects[i].gameObject.SetActive(false);
                            otherObjectBackgrounds[i].gameObject.SetActive(false);
                        }
                    }

                    float moveTime = timeCalc.calcTime(mainObject.transform.position,target.transform.position);
                    mainObject.transform.DOMove(target.transform.position, moveTime).SetEase(Ease.Linear)
                        .OnComplete(MoveDone);
                }
                else
                {
                    Debug.Log("BAD CLICK");
                    sManager.Play(badFXClip);

                    // Recording the slot first makes later clicks on it be ignored, so it cannot
                    // cost more lives.
                    alreadyClicked.Add(target);
                    if (lifeHUD.decreaseLifes() == 0)
                    {
                        Debug.Log("END GAME BAD");
                        canClick = false;
                        // Kills every running tween, not only this object's, before ending the
                        // game.
                        DOTween.KillAll(false);
                        die(0);
                    }
                }
            }
        }
    }
    
    private void MoveDone()
    {
        sManager.Play(goodFXClip);
        ParticleSystemCleaner particleCleaner = Instantiate(goodEffectPrefab, mainObject.transform.position, Quaternion.identity);
        particleCleaner.ParticleSystemDone += GoodEffectDone;
    }

    //good effect sonlanınca restart çalışacak
    private void GoodEffectDone(ParticleSystemEvent target)
    {
        // asked already counts the current round; e.g. with toAsk = 5, the fifth correct pick
        // finds asked = 5 and ends the game.
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD");
            die(1);
            return;
        }

        mainObject.transform.position = mainObjectInitialPosition;
        for (int i = 0; i < otherObjects.Length; i++)
        {
            // Brings back the slots hidden by the last correct pick.
            if (!otherObjects[i].gameObject.activeSelf)
            {
                otherObjects[i].gameObject.SetActive(true);
                otherObjectBackgrounds[i].gameObject.SetActive(true);
            }
        }
        rndBackground.randomRule.Reset();
        putQ();
    }

    private void putQ()
    {
       asked++;
       alreadyClicked = new List<ObjectSequence>();
       // rndObject is reset only once it has no numbers left, while rndBackground is reset every
       // round in GoodEffectDone.
       if (!rndObject.randomRule.hasNumbersLeft())
       {
           rndObject.randomRule.Reset();
       }

       goodObjectIndex = rndObject.getRandom();
       mainObject.setCurrentChildIndex(goodObjectIndex);
       ObjectSequence goodObjectChild = mainObject.CurrentChild.GetComponent<ObjectSequence>();
       // Random.Range with ints excludes the upper bound, so any form of the chosen object can be
       // drawn.
       goodObjectFormIndex = Random.Range(0, goodObjectChild.children.Length);
       goodObjectChild.setCurrentChildIndex(goodObjectFormIndex);
       for (int i = 0; i < otherObjectBackgrounds.Length; i++)
       {
           otherObjectBackgrounds[i].setCurrentChildIndex(rndBackground.getRandom());
       }
       // One slot gets the exact answer and a different slot a near miss; picking two distinct
       // slots needs at least two backgrounds.
       int goodBackgroundRandom = Random.Range(0, otherObjectBackgrounds.Length);
       int badBackgroundRandom;
       do{badBackgroundRandom = Random.Range(0, otherObjectBackgrounds.Length);} while (badBackgroundRandom == goodBackgroundRandom);
       for (int i = 0; i < otherObjects.Length; i++)
       {
           if (i == goodBackgroundRandom)
           {
               otherObjects[i].setCurrentChildIndex(goodObjectIndex);
               ObjectSequence goodBackgroundChild = otherObjects[i].CurrentChild.GetComponent<ObjectSequence>();
               goodBackgroundChild.setCurrentChildIndex(goodObjectFormIndex);
               goodBackgroundChild.CurrentChild.GetComponent<_2dxFX_Color>()._Color = colors[(int)otherObjectBackgrounds[i].CurrentChildIndex];
           }
           else if (i == badBackgroundRandom)
           {
               // Near miss: same object as the answer but a different form, so it is caught only
               // by the form check; this needs the object to have at least two forms.
               otherObjects[i].setCurrentChildIndex(goodObjectIndex);
               ObjectSequence badBackgroundChild = otherObjects[i].CurrentChild.GetComponent<ObjectSequence>();
               int badFormRandom;
               do {badFormRandom = Random.Range(0, badBackgroundChild.children.Length);}
               while (badFormRandom == goodObjectFormIndex);
               badBackgroundChild.setCurrentChildIndex(badFormRandom);
               badBackgroundChild.CurrentChild.GetComponent<_2dxFX_Color>()._Color = colors[(int)otherObjectBackgrounds[i].CurrentChildIndex];
           }
           else
           {
               int badObjectRandom;
               // The distractor's object index must differ from the right object.
               do{badObjectRandom = Random.Range(0, otherObjects[i].children.Length);} while (badObjectRandom == goodObjectIndex);
               otherObjects[i].setCurrentChildIndex(badObjectRandom);
               ObjectSequence randomBackgroundChild = otherObjects[i].CurrentChild.GetComponent<ObjectSequence>();
               // The remaining slots already show a different object, so any form will do.
               randomBackgroundChild.setCurrentChildIndex(Random.Range(0, randomBackgroundChild.children.Length));
               randomBackgroundChild.CurrentChild.GetComponent<_2dxFX_Color>()._Color = colors[(int)otherObjectBackgrounds[i].CurrentChildIndex];

           }
       }
       
       // Clicks are opened only after every slot is set.
       canClick = true;
    }

}
