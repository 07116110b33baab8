/*
 * Base for animators that carry a special candy to a Transform; subclasses call dispatchDone to
 * raise animDone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public abstract class ISpecialElementAnimator : MonoBehaviour
{
    public abstract void moveSpecialToTarget(CrushCandyElement element, Transform target);
    public event UnityAction<CrushCandyElement> animDone;

    public void dispatchDone(CrushCandyElement element)
    {
        if(animDone != null)
        {
            animDone(element);
        }
    }
}
