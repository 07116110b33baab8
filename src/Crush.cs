/*
 * A match-three board. A first click selects a candy. A click on a grid neighbor swaps the two
 * only if either candy would then complete a line of three of the same type. Each frame, Update
 * slides newly spawned candies from the invisible grid onto the real grid, explodes a matched
 * group, and drops candies into empty cells below them. It also sends bottom-row specials to their
 * target slots and refills empty columns once nothing is animating. The click handler, Update and
 * the tween callbacks share each candy's position, target, isFalling and willMoveToMatch; doneFall
 * clears the last two when a move ends. The game ends when enough specials have flown out or when
 * no move or animation remains.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

public class Crush : MainGameScript
{
    public AudioClip goodFX;
    public AudioClip popFX;
    public AudioClip badFX;
    public AudioClip clickFX;
    /// <summary>
    /// Board cells are indexed grid[row][column], and row numbers grow downward, since a cell below
    /// is x + 1. A cell holds a candy when it has a child transform, which hasCandy relies on.
    /// </summary>
    public GridRep grid;
    /// <summary>
    /// Spawn cells with the same indexing; a new candy is parented here first and slides into the
    /// matching grid cell in Update.
    /// </summary>
    public GridRep invisibleGrid;
    public Sprite normalCell;
    public Sprite highlightCell;
    public CrushCandyElement _selectedCandy;
    public ICandyGenerator generator;
    public Transform[] specialTargetPositions;
    public ISpecialElementAnimator specialAnimator;

    /// <summary>
    /// Changing the selection calls UnSelected on the old candy and Selected on the new one;
    /// assigning the current value does nothing.
    /// </summary>
    public CrushCandyElement selectedCandy
    {
        get { return _selectedCandy; }
        set
        {
            if (value == _selectedCandy) return;
            if (_selectedCandy != null)
                _selectedCandy.UnSelected();
            _selectedCandy = value;
            if (value != null)
                _selectedCandy.Selected();
        }
    }
    public static Crush instance;
    /// <summary>
    /// Count of specials already sent off the bottom row; it indexes specialTargetPositions, so
    /// that array needs at least toBottomOutSpecialBeforeEnd entries.
    /// </summary>
    private int bottomedOutSpecials = 0;
    public TimeCalculator timeCalc = new TimeCalculator(6.02F, 1);
    public int toBottomOutSpecialBeforeEnd = 4;
    /// <summary>
    /// Set when a refill spawns candies or something is animating; it keeps Update from ending the
    /// game on the frame a refill happens.
    /// </summary>
    public bool hasAnim;
    /// <summary>
    /// Cleared by endGame; clicks, Update and fillEmptySpaces all stop once it is false.
    /// </summary>
    public bool game_enabled = true;
    /// <summary>
    /// Every live candy on the board; removeMe and the bottom-row specials take entries out.
    /// </summary>
    private List<CrushCandyElement> candyElements = new List<CrushCandyElement>();
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip popFXClip;
    SoundClip badFXClip;
    SoundClip clickFXClip;

    /// <summary>
    /// Sounds are registered before any click can play them, and every cell gets its click handler
    /// before the first refill.
    /// </summary>
    public void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        popFXClip = sManager.addSound(popFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        instance = this;
        for (int i = grid.rows - 1; i >= 0; i--)
        {
            for (int j = grid.cols - 1; j >= 0; j--)
            {
                grid[i][j].AddComponent<MouseEventSystem>().MouseEvent += cellClick;
            }
        }
        fillEmptySpaces();
    }
  
    /// <summary>
    /// The first click selects a movable, settled candy, and clicking it again cancels. Clicking a
    /// grid neighbor tries the swap, and any other candy only clears the selection. Falling or
    /// blocking candies ignore clicks.
    /// </summary>
    private void cellClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && game_enabled)
        {
            CrushCandyElement candy = target.GetComponentInChildren<CrushCandyElement>();
            if (candy != null && !candy.isFalling && !candy.isBlocking)
            {
                sManager.Play(clickFXClip);
                if (selectedCandy == null)
                {
                    if (candy.movable)
                    {
                        selectCell(target);
                        selectedCandy = candy;
                    }
                }
                else
                {
                    if (selectedCandy == candy)
                    {       
                        selectedCandy = null;
                        selectCell(null);
                    }
                    else
                    {
                        // match1 tests the selected candy placed in the clicked candy's spot
                        // against the lines around that spot; match2 tests the reverse. The
                        // Contains check keeps a candy from being counted twice when the scan
                        // already reached it.
                        if (grid.isNeighbor(candy.position, selectedCandy.position))
                        {
                            bool match1 = false;
                            foreach (CheckDirection direction in System.Enum.GetValues(typeof(CheckDirection)))
                            {
                                List<CrushCandyElement> matchedElements = getElements(candy.position, direction);
                                if (!matchedElements.Contains(selectedCandy))
                                    matchedElements.Add(selectedCandy);
                                if (isMatch(matchedElements))
                                {
                                    match1 = true;
                                }
                            }

                            bool match2 = false;
                            foreach (CheckDirection direction in System.Enum.GetValues(typeof(CheckDirection)))
                            {
                                List<CrushCandyElement> matchedElements = getElements(selectedCandy.position, direction);
                                if (!matchedElements.Contains(candy))
                                    matchedElements.Add(candy);
                                if (isMatch(matchedElements))
                                {
                                    match2 = true;
                                }

                            }
                            if (match1 || match2)
                            {
                                selectedCandy.UnSelected();
                                // Only parents and targets are swapped here; Update sees position
                                // differ from target and tweens each candy into its new cell.
                                Transform t = selectedCandy.transform.parent;
                                selectedCandy.transform.parent = candy.transform.parent;
                                candy.transform.parent = t;  
                                selectedCandy.target = candy.position;
                                candy.target = selectedCandy.position;
                                // willMoveToMatch makes isMatch ignore the candy until doneFall
                                // clears it at the end of its move.
                                if (match1 && !match2) selectedCandy.willMoveToMatch = true;
                                if (match2 && !match1) candy.willMoveToMatch = true;
                                if (match1 && match2)
                                {
                                    selectedCandy.willMoveToMatch = true;
                                    candy.willMoveToMatch = true;
                                }
                                selectedCandy = null;
                                selectCell(null);
                            }
                            else
                            {
                                selectedCandy = null;
                                selectCell(null);
                                Debug.Log("Bad click!");
                                sManager.Play(badFXClip);
                            }
                        }
                        else
                        {
                            selectedCandy = null;
                            selectCell(null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Highlights only the given cell and resets every other one to normal; passing null clears all
    /// highlights.
    /// </summary>
    private void selectCell(GameObject cell)
    {
        for (int i = 0; i < grid.rows; i++)
            for (int j = 0; j < grid.cols; j++)
                grid[i][j].GetComponent<SpriteRenderer>().sprite = grid[i][j] == cell ? highlightCell : normalCell;
    }

    /// <summary>
    /// UP, DOWN, LEFT and RIGHT read the two cells beyond a spot in one direction. UP_DOWN and
    /// LEFT_RIGHT read one cell on each side, for a spot in the middle of a line.
    /// </summary>
    private enum CheckDirection
    {
        UP,
        DOWN,
        UP_DOWN,
        LEFT,
        RIGHT,
        LEFT_RIGHT
    }

    /// <summary>
    ///     checks if candy specified by target can go down
    /// </summary>
    private bool canGoDown(GridPoint target)
    {
        // Example: for row 2, any candy in row 0 or 1 of that column returns false.
        for (int i = 0; i < target.x; i++)
        {
            if (hasCandy(new GridPoint(i, target.y))) return false;
        }
        return true;
    }

    /// <summary>
    /// Scans bottom-up and spawns a candy in each empty cell whose column above is empty. New
    /// candies sit under invisibleGrid, so hasCandy, which reads grid, still sees their cells as
    /// empty. A column with rows 0 to 2 free therefore gets three candies in one call.
    /// </summary>
    private void fillEmptySpaces()
    {
        if (!game_enabled)
        {
            return;
        }
        else
        {
            for (int i = grid.rows - 1; i >= 0; i--)
            {
                for (int j = grid.cols - 1; j >= 0; j--)
                {
                    if (!hasCandy(new GridPoint(i, j)) && canGoDown(new GridPoint(i, j)))
                    {
                        CrushCandyElement aCandy = Instantiate(generator.getElement());
                        aCandy.target = new GridPoint(i, j);
                        aCandy.DOPause();
                        aCandy.position = new GridPoint(i, j);
                        aCandy.transform.parent = invisibleGrid[i][j].transform;
                        aCandy.transform.localPosition = Vector3.zero;
                        candyElements.Add(aCandy);
                        aCandy.name = "candy" + candyElements.Count.ToString();
                        hasAnim = true;
                    }
                }
            }

        }
    }


    private void Update()
    {
        if (!game_enabled)
        {
            return;
        }
        bool hasMoves = false;
        bool hasAnimation = false;
        List<CrushCandyElement> removable = null;
        foreach (CrushCandyElement aCandy in candyElements)
        {
            // Three parents up is the invisible grid for a candy still in its spawn cell.
            // Reparenting to the real cell and tweening local position to zero makes it slide in
            // from the spawn spot.
            if (aCandy.transform.parent.parent.parent == invisibleGrid.transform)
            {
                hasMoves = true;
                aCandy.isFalling = true;
                aCandy.transform.parent = grid[aCandy.target.x][aCandy.target.y].transform;
                aCandy.position = aCandy.target;
                CrushCandyElement temp = aCandy;
                aCandy.transform.DOBlendableLocalMoveBy(Vector3.zero - aCandy.transform.localPosition,
                    timeCalc.calcTime(aCandy.transform.localPosition, Vector3.zero)).SetEase(Ease.Linear).OnComplete(() => doneFall(temp));
            }
            else if (!hasMoves && checkHasValidMoves(aCandy))
            {
                hasMoves = true;
            }
            // Only the last group of three or more found in this loop is exploded this frame.
            List<CrushCandyElement> machedElements = getMach(aCandy);
            if (machedElements.Count >= 3)
            {
                removable = machedElements;
            }
        }
        if (removable != null)
        {
            sManager.Play(popFXClip);
            foreach (CrushCandyElement element in removable)
            {
                (element as BrarilinCrushElement).Explode();
                (element as BrarilinCrushElement).explosionEvent.AnimDone += removeMe;
            }
        }

        // The list is reused for specials leaving the board; they are removed from candyElements
        // after the loop, since a List cannot change during its own foreach.
        removable = new List<CrushCandyElement>();
        foreach (CrushCandyElement element in candyElements)
        {
            if (!element.isFalling && !element.isBlocking)
            {
                // Walks target down while the next cell is empty. Example: a candy in row 1 with
                // rows 2 and 3 empty and row 4 filled gets target row 3.
                if (grid.hasBelow(element.position))
                {
                    bool stop = false;
                    while (!stop)
                    {
                        if (grid.hasBelow(element.target))
                        {
                            GridPoint b = new GridPoint(element.target.x + 1, element.target.y);
                            if (hasCandy(b))
                            {
                                stop = true;
                            }
                            else
                            {
                                element.target = b;
                            }
                        }
                        else
                        {
                            stop = true;
                        }
                    }
                }
                else
                {
                    // A candy on the bottom row that reports BottomedOut is a special: until enough
                    // have flown, it flies to the next target slot and leaves the board.
                    if (bottomedOutSpecials < toBottomOutSpecialBeforeEnd && element.BottomedOut())
                    {
                        removable.Add(element);
                        specialAnimator.moveSpecialToTarget(element, specialTargetPositions[bottomedOutSpecials]);
                        bottomedOutSpecials++;
                        if (bottomedOutSpecials >= toBottomOutSpecialBeforeEnd)
                        {
                            specialAnimator.animDone += lastSpecialAnimDone;
                        }
                    } 
                }
                // Reparenting at once makes hasCandy see the new cell as taken, so a candy handled
                // later in this loop stops above it instead of aiming for the same cell.
                if (element.position.x != element.target.x || element.position.y != element.target.y)
                {
                    element.position = element.target;
                    element.transform.parent = grid[element.position.x][element.position.y].transform;
                    element.isFalling = true;
                    CrushCandyElement temp = element;
                    element.transform.DOBlendableLocalMoveBy(Vector3.zero - element.transform.localPosition,
                        timeCalc.calcTime(element.transform.localPosition, Vector3.zero)).SetEase(Ease.Linear).OnComplete(() => doneFall(temp));
                }
            }
            if (element.isFalling || element.isBlocking)
            {
                hasAnimation = true;
            }
        }
        foreach (CrushCandyElement element in removable) candyElements.Remove(element);

        // Refilling waits until nothing is falling or exploding, so new candies are not spawned
        // into cells a falling candy is about to take.
        if (!hasAnimation)
        {
            // fillEmptySpaces sets hasAnim back to true if it spawned anything, which blocks the
            // end check below for this frame.
            hasAnim = false;
            fillEmptySpaces();
        }
        else
        {
            hasAnim = true;
        }
        // Ends only when no candy has a matching move and nothing is moving, exploding or newly
        // spawned.
        if (!hasMoves && !hasAnimation && !hasAnim)
        {
            Debug.Log("No moves!------------------------------------------------------------");
            endGame();
        }

    }

    /// <summary>
    /// Subscribed once the last required special is launched, so the next finished special
    /// animation ends the game.
    /// </summary>
    private void lastSpecialAnimDone(CrushCandyElement arg0)
    {
        endGame();
    }

    /// <summary>
    /// target is the explosion object, and its parent is the candy. Unity defers Destroy to the end
    /// of the frame, so detaching first frees the cell for hasCandy at once.
    /// </summary>
    private void removeMe(GameObject target)
    {
        GameObject del = target.transform.parent.gameObject;
        candyElements.Remove(del.GetComponent<CrushCandyElement>());
        del.transform.parent = null;
        Destroy(del);
    }

    private bool hasCandy(GridPoint position)
    {
        return grid[position.x][position.y].transform.childCount > 0;
    }

    /// <summary>
    /// True if moving candy into any neighbor cell would complete a line there; the movable flag is
    /// not checked.
    /// </summary>
    private bool checkHasValidMoves(CrushCandyElement candy)
    {
        foreach (GridPoint neighbor in grid.getNeighbors(candy.position, false))
        {
            foreach (CheckDirection direction in System.Enum.GetValues(typeof(CheckDirection)))
            {
                List<CrushCandyElement> matchedElements = getElements(neighbor, direction);
                if (!matchedElements.Contains(candy))
                    matchedElements.Add(candy);
                if (isMatch(matchedElements))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Collects up to two occupied cells in the given direction. An empty cell adds nothing, but
    /// the walk still steps past it. Past the board edge, the remaining steps add nothing.
    /// </summary>
    private List<CrushCandyElement> getElements(GridPoint position, CheckDirection direction)
    {
        List<CrushCandyElement> elements = new List<CrushCandyElement>();
        GridPoint currentPos = position;
        if (direction == CheckDirection.UP)
        {
            for (int index = 1; index <= 2; index++)
            {
                GridPoint p = new GridPoint(position.x - index, position.y);
                if (grid.hasAbove(currentPos))
                {
                    if (hasCandy(p))
                        elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
                    currentPos = p;
                }
            }
        }
        if (direction == CheckDirection.DOWN)
        {
            for (int index = 1; index <= 2; index++)
            {
                GridPoint p = new GridPoint(position.x + index, position.y);
                if (grid.hasBelow(currentPos))
                {
                    if (hasCandy(p))
                        elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
                    currentPos = p;
                }

            }
        }
        if (direction == CheckDirection.LEFT)
        {
            for (int index = 1; index <= 2; index++)
            {
                GridPoint p = new GridPoint(position.x, position.y - index);
                if (grid.hasToLeft(currentPos))
                {
                    if (hasCandy(p))
                        elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
                    currentPos = p;
                }

            }
        }
        if (direction == CheckDirection.RIGHT)
        {
            for (int index = 1; index <= 2; index++)
            {
                GridPoint p = new GridPoint(position.x, position.y + index);
                if (grid.hasToRight(currentPos))
                {
                    if (hasCandy(p))
                        elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
                    currentPos = p;
                }

            }
        }
        if (direction == CheckDirection.UP_DOWN)
        {
            if (grid.hasAbove(position))
            {
                GridPoint p = new GridPoint(position.x - 1, position.y);
                if (hasCandy(p))
                    elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
            }
            if (grid.hasBelow(position))
            {
                GridPoint p = new GridPoint(position.x + 1, position.y);
                if (hasCandy(p))
                    elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
            }
        }
        if (direction == CheckDirection.LEFT_RIGHT)
        {
            if (grid.hasToLeft(position))
            {
                GridPoint p = new GridPoint(position.x, position.y - 1);
                if (hasCandy(p))
                    elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
            }
            if (grid.hasToRight(position))
            {
                GridPoint p = new GridPoint(position.x, position.y + 1);
                if (hasCandy(p))
                    elements.Add(grid[p.x][p.y].GetComponentInChildren<CrushCandyElement>());
            }
        }

        return elements;
    }

    /// <summary>
    /// Needs at least three candies, all of the first one's type, matchable, not blocking, not
    /// falling and not mid-swap. Example: three type-2 candies match, but not if one is still
    /// falling.
    /// </summary>
    private bool isMatch(List<CrushCandyElement> elements)
    {
        if (elements.Count < 3)
            return false;
        foreach (CrushCandyElement element in elements)
        {
            if (element.type != elements[0].type || !element.matchable || element.isBlocking || element.isFalling || element.willMoveToMatch)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Flood fill: each candy's matched lines go into the shared elements list, which is also the
    /// visited set. Each newly added settled candy is expanded in turn, so crossing lines join one
    /// group.
    /// </summary>
    private List<CrushCandyElement> getMach(CrushCandyElement element, List<CrushCandyElement> elements = null)
    {
        if (elements == null)
            elements = new List<CrushCandyElement>();
        List<CrushCandyElement> myMatch = new List<CrushCandyElement>();
        foreach (CheckDirection direction in System.Enum.GetValues(typeof(CheckDirection)))
        {
            List<CrushCandyElement> matchedElements = getElements(element.position, direction);
            matchedElements.Add(element);
            if (isMatch(matchedElements))
            {
                myMatch.AddRange(matchedElements);
            }

        }
        foreach (CrushCandyElement candy in myMatch)
        {
            if (!elements.Contains(candy) && !candy.isFalling)
            {
                elements.Add(candy);
                getMach(candy, elements);
            }
        }
        return elements;
    }

    /// <summary>
    /// OnComplete for every fall or swap tween; after it the candy can match and be clicked again.
    /// </summary>
    private void doneFall(CrushCandyElement candy)
    {
        candy.willMoveToMatch = false;
        candy.isFalling = false;
    }

    /// <summary>
    /// Stops play and removes click handlers. The result is a win, die(1), if any candy still has a
    /// valid move, and a loss, die(0), otherwise. When Update calls it for lack of moves, the
    /// result is a loss.
    /// </summary>
    public void endGame()
    {
        bool canMove = false;
        game_enabled = false;
        foreach (CrushCandyElement element in candyElements)
        {
            if (checkHasValidMoves(element))
            {
                canMove = true;
                break;
            }
        }
        for (int i = grid.rows - 1; i >= 0; i--)
            for (int j = grid.cols - 1; j >= 0; j--)
                grid[i][j].GetOrAddComponent<MouseEventSystem>().MouseEvent -= cellClick;
        if (canMove)
        {
            Debug.Log("end game good");
            sManager.Play(goodFXClip);
            die(1);
        }
        else
        {
            Debug.Log("end game bad!");
            die(0);
        }
    }
}
