/*
 * Steps a SpriteRenderer through colours in a loop, advancing one entry each time more than
 * seconds has passed. Start shows the first entry, so colours needs at least one.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SwitchColour : MonoBehaviour
{
    public float seconds;
    public Color[] colours;

    private float timeCounter = 0f;
    private int colourCounter = 0;

    private SpriteRenderer spriteRenderer;
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = colours[0];
    }

    void Update()
    {
        timeCounter += Time.deltaTime;
        if (timeCounter > seconds)
        {
            // Resetting to 0 drops the overshoot, so each colour lasts seconds plus part of a
            // frame.
            timeCounter = 0;
            colourCounter++;
            if (colourCounter == colours.Length)
            {
                colourCounter = 0;
            }
            spriteRenderer.color = colours[colourCounter];
        }
    }
}
