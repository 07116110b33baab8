/*
 * Lets the player draw red line strokes with the mouse and then judges the level's outcome from
 * physics contacts. While either button is held, Update adds spaced pointer points to the current
 * stroke. Each stroke gets its own child object with a LineRenderer, and an EdgeCollider2D that
 * follows the points once there are three of them. After Play or the manager's start button makes
 * mainBody dynamic, the first contact decides the outcome. A trigger on mainBody counts as
 * success, with sound code 0 and LevelDone raised after the effect finishes. A collision with bg
 * counts as failure, with sound code 1.
 */
using EduUtils.Events;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using EduUtils.Visual;

public class LineDrawerLevel : MonoBehaviour
{
    public GameObject bg;
    private LineRenderer line;
    /// <summary>
    /// When true, the next frame with a button held creates a new stroke object. It is set back to
    /// true when the button is released or when the pointer enters a blocked region.
    /// </summary>
    private bool justCreated = true;
    /// <summary>
    /// Latch so that only the first outcome, success or failure, is reported for this level
    /// instance.
    /// </summary>
    private bool canTakeLife = true;

    private EdgeCollider2D edCol;
    /// <summary>
    /// Points of the current stroke only; both lists are replaced each time a new stroke starts.
    /// </summary>
    public List<Vector2> colliderPoints;

    public List<Vector3> pointsList;

    public Animator water;

    public ParticleSystemCleaner goodEffectPrefab;

    /// <summary>
    /// Set by the manager's start button so no more strokes can be drawn once the body is released.
    /// </summary>
    [HideInInspector]
    public bool cannotDraw = false;
    private Vector3 mousePos;
    private bool doneLine;
    private bool drawing;
    private int lineCount;

    struct myLine
    {
        public Vector3 StartPoint;
        public Vector3 EndPoint;
    };

    public Rigidbody2D mainBody;

    public event UnityAction LevelDone;

    /// <summary>
    /// The argument is 0 for the success path and 1 for the failure path.
    /// </summary>
    public event UnityAction<int> PlayGoodOrBadSound;

    void Start()
    {
        // Success is detected by trigger events on mainBody's object and failure by collision
        // events on bg.
        mainBody.gameObject.AddComponent<ColliderEventSystem>().TriggerEntered += mainBodyTrigger;

        bg.GetOrAddComponent<ColliderEventSystem>().ColliderEntered += BgColliderEntered;

    }

    private void BgColliderEntered(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (!canTakeLife) return;

        canTakeLife = false;
        if (PlayGoodOrBadSound != null)
            PlayGoodOrBadSound(1);
    }

    private void mainBodyTrigger(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (!canTakeLife) return;
        canTakeLife = false;
        // Enabling the Animator starts the water animation that marks success.
        water.enabled = true;
	if (PlayGoodOrBadSound != null)
                PlayGoodOrBadSound(0);
	// LevelDone is delayed until the spawned effect reports it has finished, so the manager
	// advances only after the effect.
	ParticleSystemCleaner eSystem = Instantiate (goodEffectPrefab, water.transform.position, Quaternion.identity);
	eSystem.ParticleSystemDone += goodEffectDone;
    }

    private void goodEffectDone(ParticleSystemEvent target)
    {
	if (LevelDone != null)
		LevelDone();
    }

    public void Play()
    {
        // Lets physics move the body so it can reach a trigger or hit bg.
        mainBody.isKinematic = false;
    }

    public void StopDraw()
    {
        // Once set, Update returns early for the rest of this instance's life.
        doneLine = true;
    }

    void Update()
    {
        if (cannotDraw)
            return;

        if (doneLine)
            return;

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            if (justCreated)
            {
                justCreated = false;
                // Each stroke gets its own holder, named with a running count. The kinematic
                // Rigidbody2D keeps the holder still while its collider interacts with the moving
                // body.
                GameObject lineHolder = new GameObject();
                lineHolder.name = "lineHolder" + lineCount;
                lineCount++;
                lineHolder.transform.parent = this.gameObject.transform;
                lineHolder.transform.position = new Vector3(0, 0, 0);
                lineHolder.AddComponent<Rigidbody2D>().isKinematic = true;
                line = lineHolder.AddComponent<LineRenderer>();
                line.material = new Material(Shader.Find("Sprites/Default"));
                line.sortingOrder = 1;
                line.positionCount = 0;
                line.startWidth = 0.2f;
                line.endWidth = 0.2f;
                line.startColor = Color.red;
                line.endColor = Color.red;
                line.useWorldSpace = true;
                // The fresh lists and null collider mean a new EdgeCollider2D is added for this
                // stroke instead of extending the previous one.
                pointsList = new List<Vector3>();
                colliderPoints = new List<Vector2>();
                edCol = null;
            }



            mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Flattened to z 0 so points and distances stay on the 2D plane.
            mousePos.z = 0;


            // Pointer positions inside either of two fixed world rectangles are not drawn. The
            // current stroke ends there, and the next allowed point starts a new holder.
            if ((mousePos.x >= -1.12f && mousePos.x <= 1.09f && mousePos.y >= -5f && mousePos.y <= -1.9f)
            			    ||
                                (mousePos.x >= -7.6f && mousePos.x <= -3.22f && mousePos.y >= 3.25f && mousePos.y <= 5.42f)
            			   )
            {
                justCreated = true;
                return;
            }

            if (pointsList.Count >= 1)
            {
                // Enforces at least 0.3 units between points. For example, with a last point of
                // (0,0) and a pointer at (0.2,0.1), the distance is about 0.22, so that frame is
                // skipped.
                if (Vector3.Distance(pointsList[pointsList.Count - 1], mousePos) < 0.3f)
                {
                    return;
                }
            }


            if (!pointsList.Contains(mousePos))
            {
                drawing = true;
                pointsList.Add(mousePos);
                colliderPoints.Add(new Vector2(mousePos.x, mousePos.y));

                // The collider is created when the third point arrives, and its points array is
                // reassigned in full on every later point.
                if (colliderPoints.Count > 2)
                {
				if(edCol == null){
                    edCol = line.gameObject.AddComponent<EdgeCollider2D>();
				}
                    edCol.points = colliderPoints.ToArray();
                }


                // Grows the renderer by one position and sets only the newly added last point.
                line.positionCount = pointsList.Count;
                line.SetPosition(pointsList.Count - 1, pointsList[pointsList.Count - 1]);
            }


        }

        else if (drawing)
        {
            // Releasing the button ends the stroke, so pressing again starts a new holder.
            justCreated = true;
        }

    }
}
