/*
 * Raises AnimDone with this GameObject when an explosion animation ends; ICandyGenerator supplies
 * the candy prefabs that Crush instantiates.
 */
using DG.Tweening;
using UnityEngine;

public class ExplosionEvent : MonoBehaviour
{
    public delegate void GameObjectDelegate(GameObject target);
    public event GameObjectDelegate AnimDone;
    public void dispatchAnimDoneEvent()
    {
        if (AnimDone != null)
        {
            AnimDone(gameObject);
        }
    }
}
public abstract class ICandyGenerator : MonoBehaviour
{
    public abstract CrushCandyElement getElement();
}
