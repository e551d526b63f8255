/*
 * Cycles the material's _MainTex through textures, with step durations from secondsForChange
 * indexed by the same state. The renderer is hidden while the applied texture is null.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class TextureFastSwitch : MonoBehaviour
{
    public float[] secondsForChange;
    public Texture[] textures;
    
    private float timer = 0f;

    private int state = 0;
    private Renderer myRenderer;

    void Start()
    {
        myRenderer = gameObject.GetComponent<Renderer>();
        if (textures[0] == null)
        {
            myRenderer.enabled = false;
            return;
        }
        // Reading material rather than sharedMaterial gives this renderer its own material
        // instance, so other renderers are not affected.
        myRenderer.material.SetTexture("_MainTex", textures[0]);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > secondsForChange[state])
        {
            timer = 0;
            // As with the sprite cycle, textures[state] is applied before state advances, so
            // textures[0] stays through the first two waits.
            myRenderer.material.SetTexture("_MainTex", textures[state]);
            // Null entries act as gaps: the renderer turns off and turns back on at the next
            // non-null texture.
            if (myRenderer.material.GetTexture("_MainTex") == null && myRenderer.enabled)
            {
                myRenderer.enabled = false;
            }
            else if (myRenderer.material.GetTexture("_MainTex") != null && !myRenderer.enabled)
            {
                myRenderer.enabled = true;
            }

            state++;
            if (state == textures.Length)
            {
                state = 0;
            }
        }
    }
}
