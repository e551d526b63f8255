/*
 * Runs the boss end screen as a state machine stepped in Update. After 4.5 seconds since level
 * load it reveals two text lines. It then counts the run time and the death count up toward the
 * totals in BowhemothManager, awards achievements once counting ends, and pulses a start button
 * until the menu-next input leads back through the menus. waitTimer gates every step: while it is
 * positive Update only decrements it, so each state's assignment to waitTimer sets the pause
 * before the next state runs. Start hides the four text objects so the sequence can reveal them
 * one at a time.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class BowhemothEnd : MonoBehaviour
{

    public GameObject animatic;

    public TextMesh bowhemothText;
    public TextMesh conqueredText;
    public TextMesh timeText;
    public TextMesh deathsText;
    public SpriteRenderer startButton;

    /// <summary>
    /// State 0 waits for the level clock, 1 and 2 reveal text, 3 counts time, 4 and 5 reveal and
    /// count deaths, and 6 waits for input; nothing moves it past 6.
    /// </summary>
    private int state = 0;

    /// <summary>
    /// Starting at -1 means a zero total still gets one counting frame, so it shows 0 rather than
    /// an empty field.
    /// </summary>
    private float time = -1;
    private string seconds = "";
    private string minutes = "";
    private int deaths = -1;

    private float waitTimer = 0f;
    private float startTimer = 0f;

    private void Start()
    {
        bowhemothText.gameObject.SetActive(false);
        conqueredText.gameObject.SetActive(false);
        timeText.gameObject.SetActive(false);
        deathsText.gameObject.SetActive(false);
    }

    private void Update()
    {
        if(waitTimer <= 0f)
        {
            if (state == 0)
            {
                if(Time.timeSinceLevelLoad >= 4.5f)
                {
                    bowhemothText.gameObject.SetActive(true);
                    bowhemothText.GetComponent<LocalizedText>().Write("bowhemoth");
                    waitTimer = 1f;
                    state++;
                }
            }
            else if(state == 1)
            {
                conqueredText.gameObject.SetActive(true);
                conqueredText.GetComponent<LocalizedText>().Write("conquered");
                waitTimer = 1f;
                state++;
            }
            else if(state == 2)
            {
                timeText.gameObject.SetActive(true);
                waitTimer = 0.5f;
                timeText.text = "";
                state++;
            }
            else if(state == 3)
            {
                // Each frame the value moves by at least 1, or by a quarter of the total scaled by
                // deltaTime, so a long run counts up in about four seconds; for example, a total
                // of 1000 at 60 fps steps about 4.17 per frame.
                if (time < Mathf.FloorToInt(BowhemothManager.timer))
                {
                    time = Mathf.MoveTowards(time, Mathf.FloorToInt(BowhemothManager.timer), Mathf.Max(1f, BowhemothManager.timer * Time.deltaTime / 4f));
                    // Seconds and minutes are zero-padded to two digits but hours are not; for
                    // example, time 3725 gives 5 s, 125/60 floored to 2 min and 1 h, shown as
                    // 1:02:05.
                    seconds = "" + Mathf.FloorToInt(time % 60);
                    if (seconds.Length == 1)
                    {
                        seconds = "0" + seconds;
                    }
                    minutes = "" + Mathf.FloorToInt((time % 3600) / 60);
                    if (minutes.Length == 1)
                    {
                        minutes = "0" + minutes;
                    }
                    timeText.text = Mathf.FloorToInt(time / 3600) + ":" + minutes + ":" + seconds;
                }
                else
                {
                    waitTimer = 1f;
                    state++;
                }
            }
            else if(state == 4)
            {
                deathsText.gameObject.SetActive(true);
                waitTimer = 0.5f;
                deathsText.text = "";
                state++;
            }
            else if(state == 5)
            {
                if (deaths < Mathf.FloorToInt(BowhemothManager.deaths))
                {
                    // MoveTowards runs on the float value and the result is floored, and the step
                    // is never below 1, so the count always reaches the total.
                    deaths = Mathf.FloorToInt(Mathf.MoveTowards(deaths * 1f, BowhemothManager.deaths * 1f, Mathf.Max(1f, BowhemothManager.deaths * Time.deltaTime / 4f)));
                    deathsText.text = "" + deaths;
                }
                else
                {
                    // This runs once, after both counters have reached their totals, so it reads
                    // the finished time and deaths.
                    CheckAchievements();
                    waitTimer = 1f;
                    state++;
                }
            }
            else if(state == 6)
            {
                // The alpha follows a triangle wave with a two-second period, rising from 0 to 1
                // and then falling back; for example, startTimer 1.25 gives 2 - 1.25 = 0.75.
                startTimer += Time.deltaTime;
                if (startTimer % 2f < 1f)
                {
                    startButton.color = new Color(1f, 1f, 1f, startTimer % 2f);
                }
                else
                {
                    startButton.color = new Color(1f, 1f, 1f, 2f - startTimer % 2f);
                }
                if (InputParser.GetMenuNextDown())
                {
                    AchievementTracker.CompleteAchievement("animatic4");
                    GameManager.instance.GoingBackInMenus();
                    GameManager.instance.CreateTransition(-7, -1, "MenuPress", false);
                }
            }
        }
        else
        {
            waitTimer -= Time.deltaTime;
        }

        
    }

    private void CheckAchievements()
    {
        AchievementTracker.CompleteAchievement("bowhemoth1");
        EOSAchievementManager.SendStat("bowhemothCompleted", 1);
        // Either limit is enough. For example, 80 deaths in 3000 seconds earns the second award,
        // since 3000 <= 3600, but not the third, since 80 > 10 and 3000 > 1200.
        if(deaths <= 60 || time <= 3600)
        {
            AchievementTracker.CompleteAchievement("bowhemoth2");
            EOSAchievementManager.SendStat("bowhemothCompleted60", 1);
        }
        if(deaths <= 10 || time <= 1200)
        {
            AchievementTracker.CompleteAchievement("bowhemoth3");
            EOSAchievementManager.SendStat("bowhemothCompleted10", 1);
        }
    }
}
