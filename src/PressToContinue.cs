/*
 * Keeps a text prompt hidden for leaveDelay seconds, then shows it and waits for any key, or for
 * the named button if specificKey is set. A press starts a GameManager transition and, half a
 * second later, loads the next level. ForceTransition skips the wait and the press and uses
 * transition -7. While pauseTimer is set the countdown is frozen.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class PressToContinue : MonoBehaviour
{
    public GameObject transition;
    public float leaveDelay = 5f;
    public string specificKey = "";
    public int specificTrans = -7;
    public bool pauseTimer;

    private float loadDelay = 0.5f;
    private bool triggered;
    private TextMesh textMesh;
    private string textString;
    private bool levelEnd;

    void Start()
    {
        textMesh = gameObject.GetComponent<TextMesh>();
        // The authored prompt text is stored and cleared so it only appears once the delay runs
        // out.
        textString = textMesh.text;
        textMesh.text = "";
    }

	void Update ()
    {
        if (leaveDelay > 0)
        {
            if (!pauseTimer)
            {
                leaveDelay -= Time.deltaTime;
            }
        }
        else
        {
            // triggered stops later presses from starting more transitions.
            if (!triggered)
            {
                textMesh.text = textString;
                if(specificKey == "")
                {
                    if (Input.anyKeyDown)
                    {
                        levelEnd = true;
                        triggered = true;
                        GameManager.instance.CreateTransition(specificTrans, -1, "");
                    }
                }
                else
                {
                    if (Input.GetButtonDown(specificKey))
                    {
                        levelEnd = true;
                        triggered = true;
                        GameManager.instance.CreateTransition(specificTrans, -1, "");
                    }
                }
            }
        }
        // The 0.5 s loadDelay counts down only after levelEnd is set, which gives the transition
        // time to start before the level loads.
        if (levelEnd)
        {
            loadDelay -= Time.deltaTime;
            if (loadDelay <= 0f)
            {
                GameManager gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
                gameManager.LoadNextLevel();
            }
        }
    }

    public void ForceTransition()
    {
        levelEnd = true;
        // Overrides any configured specificTrans with -7.
        specificTrans = -7;
        triggered = true;
        GameManager.instance.CreateTransition(specificTrans, -1, "");
    }
}
