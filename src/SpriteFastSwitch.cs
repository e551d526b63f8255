/*
 * Cycles a SpriteRenderer through sprites, with each step held for the matching entry of
 * secondsForChange. Both arrays use the same state index, so secondsForChange needs at least as
 * many entries as sprites.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SpriteFastSwitch : MonoBehaviour
{
    public float[] secondsForChange;
    public Sprite[] sprites;

    private float timer;

    private int state = 0;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (sprites[0] == null)
        {
            GetComponent<Renderer>().enabled = false;
        }
        else
        {
            spriteRenderer.sprite = sprites[0];
        }
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Each change applies sprites[state] and then advances, so the wait on secondsForChange[k]
        // shows sprites[k-1] and sprites[0] stays through the first two waits; resetting timer to
        // 0 drops any overshoot.
        if (timer > secondsForChange[state])
        {
            timer = 0;
            spriteRenderer.sprite = sprites[state];

            state++;
            if (state == sprites.Length)
            {
                state = 0;
            }
        }
    }
}
