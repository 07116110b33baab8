/*
 * Plays LineDrawerLevel prefabs in order, keeping exactly one instance alive and subscribed to its
 * LevelDone and sound events. The start button releases the level's body and locks drawing.
 * Restart rebuilds the current level from its prefab. A success code only plays a sound and waits
 * for LevelDone, which advances the index or ends the game with die(1). A failure code blocks
 * clicks, removes a life, and either ends with die(0) or rebuilds the level after two seconds.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;

public class LineDrawerLevelManager : MainGameScript
{
    public LifeHUD lifeHUD;

    public AudioClip goodFX, badFX, clickFX;

    public LineDrawerLevel[] levels;

    public int currentLevelIndex;

    public GameObject startButton, restartButton;

    private LineDrawerLevel currentLevel;

    private SoundManager sManager;
    private SoundClip goodFXClip, badFXClip, clickFXClip;

    /// <summary>
    /// Cleared on failure until showLevel runs again, so the buttons ignore clicks during the
    /// two-second delay.
    /// </summary>
    private bool canClick = true;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        showLevel();

        restartButton.AddComponent<MouseEventSystem>().MouseEvent += doRestart;
        startButton.AddComponent<MouseEventSystem>().MouseEvent += doStart;
    }

    private void doStart(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseDown) return;
        if (!canClick) return;

		sManager.Play(clickFXClip);
		

        // Acts only while the body is still kinematic, so a second press after release does
        // nothing.
        if (currentLevel != null)
            if (currentLevel.mainBody.isKinematic == true)
            {
                currentLevel.mainBody.isKinematic = false;
                currentLevel.cannotDraw = true;
            }
    }
    private void doRestart(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.MouseDown) return;
        // Ignores restart once the index has moved past the last level.
        if (currentLevelIndex >= levels.Length) return;
        if (!canClick) return;

        sManager.Play(clickFXClip);
        showLevel();
    }

    private void showLevel()
    {
        canClick = true;
        // The old instance is unsubscribed before it is destroyed so its events no longer reach
        // this manager.
        if (currentLevel != null)
        {
            currentLevel.gameObject.SetActive(false);
            currentLevel.LevelDone -= levelDone;
            currentLevel.PlayGoodOrBadSound -= PlayGoodOrBadSound;
            Destroy(currentLevel.gameObject);
        }
    

        currentLevel = Instantiate(levels[currentLevelIndex]); 
	currentLevel.gameObject.SetActive(true);


        currentLevel.LevelDone += levelDone;
        currentLevel.PlayGoodOrBadSound += PlayGoodOrBadSound;
    }

    private void levelDone()
    {
        // Example with three levels: finishing index 2 makes the index 3, which is not below 3, so
        // the game ends.
        currentLevelIndex++;

        if (currentLevelIndex < levels.Length)
        {
            showLevel();
        }
        else
        {
            Debug.Log("end game good!");
            die(1);
        }
    }

    private void PlayGoodOrBadSound(int soundType)
    {
        if (soundType == 0)
        {
            sManager.Play(goodFXClip);
            return;
        }
        
        canClick = false;
	sManager.Play (badFXClip);
        if (lifeHUD.decreaseLifes() == 0)
        {
		Debug.Log ("END GAME BAD");
            die(0);
            return;
        }
        // Invoked by name after 2 seconds; showLevel resets canClick and rebuilds the same level
        // index.
        Invoke("showLevel", 2f);
    }
}
