/*
 * Holds the per-raisin flag RaiseRaisins uses to ignore taps mid-rise.
 */
using UnityEngine;

public class RaisinController : MonoBehaviour
{
    public bool canBeClicked = true;
}
