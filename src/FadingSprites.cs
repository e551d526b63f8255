/*
 * Cycles through sprites, each with an optional localized caption, by fading out and back in. A
 * timer drives three steps: hold, fade out, fade in. The sprite and caption swap at the fully
 * transparent point between the fades. Each frame the current alpha is applied to both the sprite
 * and the caption.
 */
using UnityEngine;

public class FadingSprites : MonoBehaviour
{
    /// <summary>
    /// Alpha from 0 to 1, recomputed from the timer every frame.
    /// </summary>
    private float transparency = 1;
    public float showSeconds;
    public float transitionSeconds;
    public Sprite[] sprites;
    public string[] strings;
    public Color[] stringColours;

    private SpriteRenderer mySprite;
    private LocalizedText myText;
    private int currentSprite;
    private int state; // 0 = showing, 1 = transitionOut, 2 = transitionIn
    private float timer;

	// Use this for initialization
	void Start ()
    {
        mySprite = GetComponent<SpriteRenderer>();
        mySprite.sprite = sprites[0];

        myText = GetComponentInChildren<LocalizedText>();
        if (myText != null && strings != null && strings.Length > 0)
        {
            myText.Write(strings[0], false, Language.none);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (mySprite)
        {
            timer += Time.deltaTime;

            switch (state)
            {
                case 0:
                    transparency = 1;
                    if (timer >= showSeconds)
                    {
                        timer = 0;
                        state = 1;
                    }
                    break;
                case 1:
                    // Each fade takes half of transitionSeconds. With 1 second, alpha is 0.5 after
                    // 0.25 seconds of fading out. Lerp clamps its fraction, so an overshooting
                    // frame gives 0, not a negative value.
                    transparency = Mathf.Lerp(1, 0, timer / (transitionSeconds / 2));
                    if (timer >= transitionSeconds / 2)
                    {
                        timer = 0;
                        state = 2;
                        currentSprite++;
                        // Wraps to the first sprite after the last, so the cycle repeats forever.
                        if (currentSprite == sprites.Length)
                        {
                            currentSprite = 0;
                        }
                        mySprite.sprite = sprites[currentSprite];
                        // Captions are optional per sprite; past the end of strings, the previous
                        // caption text stays.
                        if (myText != null && strings != null && strings.Length > currentSprite)
                        {
                            myText.Write(strings[currentSprite], false, Language.none);
                        }
                    }
                    break;
                case 2:
                    transparency = Mathf.Lerp(0, 1, timer / (transitionSeconds / 2));
                    if (timer >= transitionSeconds / 2)
                    {
                        timer = 0;
                        state = 0;
                    }
                    break;
            }

            // Only the alpha changes; the sprite's own red, green and blue are kept.
            mySprite.color = new Color(mySprite.color.r, mySprite.color.g, mySprite.color.b, transparency);
            if (myText != null)
            {
                // The caption takes its colour from stringColours at the sprite's index, with the
                // fade alpha in place of its own.
                Color textColor = new Color(stringColours[currentSprite].r, stringColours[currentSprite].g, stringColours[currentSprite].b, transparency);
                myText.GetComponent<TextMesh>().color = textColor;
            }
        }
    }
}
