using UnityEngine;

/// <summary>
/// Forces the SpriteRenderer's alpha to the inspector value, reapplying it whenever something else
/// changes the sprite color.
/// </summary>
public class RuntimeTransparency : MonoBehaviour
{
    // Set alpha to modify SpriteRenderer's color.
    // Useful for saving off color, since instances SpriteRenderer
    // can mess with each other.
    public float alpha;
    private Color lastColor;
    private SpriteRenderer sprite;

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        Color c = sprite.color;
        c.a = alpha;
        sprite.color = c;
        lastColor = c;
    }

    // Update is called once per frame
    void Update()
    {
        // Only rewrites the color when it differs from what was last written, so tints set
        // elsewhere keep their RGB but lose their alpha.
        if (lastColor != sprite.color)
        {
            Color c = sprite.color;
            c.a = alpha;
            sprite.color = c;
            lastColor = c;
        }
    }
}
