/*
 * Supplies the next crush element to spawn. Awake must run first: it builds a semi-random picker
 * over candiePrefabs and draws a random interval. Once more than 40 elements have been given, any
 * call made when the given count is a multiple of that interval returns the next unused special
 * from specialPrefabs instead, in array order, until none remain.
 */
using EduUtils.GameUtil;
using System;
using UnityEngine;

[Serializable]
public class BrarilinCandyGenerator : ICandyGenerator
{
    const int toGiveBeforeSpecial = 5;
    public CrushCandyElement[] candiePrefabs;
    public CrushCandyElement[] specialPrefabs;
    public int given = 0, specialsGiven = 0;
    private Randomizer candyRandom;
    private int giveSpecialAfterNumber;

    public void Awake()
    {
        candyRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(candiePrefabs, false);
        Randomizer r = new Randomizer(31, 61, false);
        giveSpecialAfterNumber = r.getRandom(false) - 1;        
    }
    
    public override CrushCandyElement getElement()
    {
        if (!(given % giveSpecialAfterNumber == 0 && given > 40 && specialsGiven < specialPrefabs.Length))
        {
            given++;
            return candiePrefabs[candyRandom.getRandom(false)];
        }
        specialsGiven++;
        given++;
        return specialPrefabs[(specialsGiven) - 1];
    }
}
