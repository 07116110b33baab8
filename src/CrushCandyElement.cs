using UnityEngine;
using EduUtils.GameUtil;


public abstract class CrushCandyElement : MonoBehaviour
{

    public GridPoint position;
    /// <summary>
    /// Only matchable elements can be part of a line of three.
    /// </summary>
    public bool matchable;
    /// <summary>
    /// Simple candy elements can be swapped
    /// </summary>
    public bool movable;
    public int type;
    public GridPoint target;
    public bool isFalling;
    /// <summary>
    /// when the element stuck in a blocked cell its make it unmovable
    /// </summary>
    public bool isBlocking;
    /// <summary>
    /// indicates if element is moving into a match of 3
    /// </summary>
    public bool willMoveToMatch;

    public abstract void Explode();
    public abstract void Selected();

    public abstract void UnSelected();

    public override string ToString()
    {
        return "Type=" + type + " Location=" + position;
    }

    /// <summary>
    /// True for elements that leave the board as specials once they reach the bottom row.
    /// </summary>
    public abstract bool BottomedOut();
}
