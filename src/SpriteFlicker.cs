/*
 * Toggles the renderer on and off every flickerTime seconds after an initial startAfter delay.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SpriteFlicker : MonoBehaviour
{
    public float flickerTime = 0.2f;
    public float startAfter;

    private float timer = 0f;
    private Renderer myRenderer;

    void Update()
    {
        // The renderer is fetched on the first Update, which then returns, so timing starts on the
        // next frame.
        if(myRenderer == null)
        {
            myRenderer = gameObject.GetComponent<Renderer>();
            return;
        }

        timer += Time.deltaTime;

        // timer keeps startAfter in it and subtracting flickerTime keeps the overshoot, so after
        // the first toggle at flickerTime + startAfter, each later toggle comes flickerTime apart.
        if (timer > flickerTime + startAfter)
        {
            timer -= flickerTime;
            myRenderer.enabled = !myRenderer.enabled;
        }
    }
}
