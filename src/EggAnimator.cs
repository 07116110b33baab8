/*
 * Flies a special candy to its target in three steps. First it moves in 0.2 seconds to the
 * target's height. Then it makes a linear, endlessly spinning move onto the target. Finally it
 * unspins and raises animDone.
 */
using DG.Tweening;
using EduUtils.Visual;
using UnityEngine;

public class EggAnimator : ISpecialElementAnimator
{
    public TimeCalculator tCalc = new TimeCalculator(1.0F, 0.5F);
    public override void moveSpecialToTarget(CrushCandyElement element, Transform target)
    {
        element.transform.DOMove(new Vector3(element.transform.position.x, target.position.y, element.transform.position.z), 0.2F).SetEase(Ease.Linear);
        element.transform.DOMove(target.position, tCalc.calcTime(element.transform.position, target.position)).SetEase(Ease.Linear).SetDelay(0.2F).OnComplete(() => reachedTarget(element));
        element.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, 30), 0.1F).SetLoops(-1, LoopType.Incremental).SetDelay(0.2F);
    }
    private void reachedTarget(CrushCandyElement element)
    {
        // DOKill stops the endless spin before rotation eases back to zero, and dispatchDone fires
        // only after that.
        element.transform.DOKill();
        element.transform.DORotate(Vector3.zero, 0.3F).SetEase(Ease.Linear).OnComplete(() => dispatchDone(element));
    }
}
