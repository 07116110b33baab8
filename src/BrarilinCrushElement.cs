/*
 * Crush element that hides its sprite and shows an explosion object when it explodes. While
 * selected it shakes in endless loops. When it bottoms out with a type above 3, it detaches from
 * its parent.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BrarilinCrushElement : CrushCandyElement
{
    public GameObject explosionObject;
    public Animator explosionAnimation;

    public ExplosionEvent explosionEvent;

    private SpriteRenderer sRenderer;


    private Tweener shakePosition;
    private Tweener shakeRotation;

    void Awake()
    {
        sRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    public override void Explode()
    {
        // The element stops matching and starts blocking. The sprite is hidden rather than
        // destroyed, so only the explosion object stays visible.
        matchable = false;
        isBlocking = true;

        sRenderer.enabled = false;
        explosionObject.SetActive(true);
        explosionAnimation.enabled = true;
    }

    public override void Selected()
	{
        shakePosition = transform.DOShakePosition(0.5f, new Vector3(0, 0.08f), 1, 200, false, true).SetLoops(-1).SetEase(Ease.Linear);
        shakeRotation = transform.DOShakeRotation(0.2f, new Vector3(0, 0, 10), 1, 200, true).SetLoops(-1).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Rewinds each looping shake to its start so the transform returns to its unshaken pose, then
    /// kills the tween. Nulling both fields makes a repeated call, or a call without a prior
    /// Selected, do nothing.
    /// </summary>
    public override void UnSelected()
    {
        if (shakePosition != null)
        {
            shakePosition.Goto(0.0f);
            shakePosition.Kill(true);
        }

        if (shakeRotation != null)
        {
            shakeRotation.Goto(0.0f);
            shakeRotation.Kill(true);
        }


        shakeRotation = null;
        shakePosition = null;
    }

    public override bool BottomedOut()
    {
        if(type > 3)
        {
            transform.parent = null;
            return true;
        }
        return false;
    }

    void doneMove()
    {
        Destroy(gameObject);
    }

    void doneEffect(ParticleSystemEvent target)
    {

    }
}
