/*
 * Counts targetTime down each frame. When it runs out, it either moves to targetScene or, if
 * waitForButton is set, waits for a press while fading in a skip icon on this object's
 * SpriteRenderer. During playback, a first press shows the icon and a second press leaves.
 * Pressing only works if the scene was seen before or the timer has run out, and never while a
 * LevelTransition instance exists. Leave marks the scene as seen, starts the transition, grants
 * that scene's achievement and removes this component.
 */
using UnityEngine;

public class AutomaticTransition : MonoBehaviour
{
    public string targetScene = "";
    public float targetTime = 5f;
    public bool waitForButton = false;
    public bool canSkip = true;

    private bool showSkip = false;
    private SpriteRenderer skipIcon;

    private void Start()
    {
        if (targetScene == "")
            targetScene = "MenuPress";
        // A first viewing can't be skipped, because the "<scene>Seen" flag is only saved by Leave.
        canSkip = canSkip && SaveManager.LoadBool(Application.loadedLevelName + "Seen");
        skipIcon = gameObject.GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        targetTime -= Time.deltaTime;
        if (targetTime <= 0)
        {
            if (!waitForButton)
                Leave();
            else
            {
                canSkip = true;
                showSkip = true;
            }
        }
        if (LevelTransition.instance == null)
        {
            if (canSkip && InputParser.GetMenuNextDown(false))
            {
                if (!showSkip)
                    showSkip = true;
                else
                    Leave();
            }
            if (showSkip)
                skipIcon.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(skipIcon.color.a, 1f, Time.deltaTime));
        }
    }

    private void Leave()
    {
        SaveManager.SaveBool(Application.loadedLevelName + "Seen", true);
        GameManager.instance.CreateTransition(-7, -1, targetScene);
        if (Application.loadedLevelName == "AdventureStartAnim")
        {
            SaveManager.saveFile.adventureFirstTime = false;
            AchievementTracker.CompleteAchievement("animatic1");
        }
        else if (Application.loadedLevelName == "MenuCredits")
        {
            AchievementTracker.CompleteAchievement("animatic2");
        }
        else if (Application.loadedLevelName == "BowhemothStartAnim")
        {
            AchievementTracker.CompleteAchievement("animatic3");
        }
        else if (Application.loadedLevelName == "BowhemothEndAnim")
        {
            AchievementTracker.CompleteAchievement("animatic4");
        }
		else if (Application.loadedLevelName == "SpaceStartAnim")
        {
            AchievementTracker.CompleteAchievement("animatic5");
        }
        else if (Application.loadedLevelName == "MenuCreditsSpace")
        {
            AchievementTracker.CompleteAchievement("animatic6");
        }
        // Removing the component stops Update, so Leave and its achievement run only once.
        Destroy(this);
    }
}
