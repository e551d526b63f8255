/*
 * Each frame, copies the colour of target's sprite, or of targetText when target is unset, onto
 * this object's sprite or, if it has none, its text. With neither source set, it applies
 * Color.clear.
 */
using UnityEngine;

public class MatchColor : MonoBehaviour
{
    public SpriteRenderer target;
    public TextMesh targetText;
    SpriteRenderer mySprite;
    TextMesh myText;

    // Use this for initialization
    void Start()
    {
        mySprite = gameObject.GetComponent<SpriteRenderer>();
        myText = gameObject.GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        Color desiredColor = Color.clear;
        if(target != null)
        {
            desiredColor = target.color;
        }
        else if(targetText != null)
        {
            desiredColor = targetText.color;
        }
        // A SpriteRenderer on this object takes precedence over a TextMesh.
        if(mySprite != null)
        {
            mySprite.color = desiredColor;
        }
        else if (myText != null)
        {
            myText.color = desiredColor;
        }
    }
}
