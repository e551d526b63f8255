/*
 * Shows a localized saving message at a screen point given as fractions of the screen size. It
 * fades in and out over three seconds and then destroys itself. The object survives scene loads,
 * but it destroys itself in Start or in any Update when the game mode is 5 or a NetworkManager
 * instance exists. Start builds the GUI style that OnGUI draws with and starts the translation
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class SaveIndicator : MonoBehaviour {
    private string message = "saving";
    public int fontSize = 40;
    public Color fontColor = Color.white;
    public Font coop;
    public Font raglan;

    public Vector2 position;
    private GUIStyle guiStyle;

    private float timer;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
        if(GameManager.instance.gameMode != 5 && NetworkManager.instance == null)
        {
            guiStyle = new GUIStyle();
            guiStyle.fontSize = fontSize;
            guiStyle.normal.textColor = fontColor;
            guiStyle.alignment = TextAnchor.MiddleRight;
            guiStyle.font = coop;
            if (LocalizationDictionary.language == Language.Japanese)
            {
                // Japanese text uses the raglan font at a fifth of the size.
                guiStyle.fontSize /= 5;
                guiStyle.font = raglan;
            }
            // StartCoroutine runs the coroutine up to its first yield at once, so message is
            // already translated when Start returns.
            StartCoroutine(WriteCoroutine());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (GameManager.instance.gameMode != 5 && NetworkManager.instance == null)
        {
            guiStyle.normal.textColor = fontColor;
            guiStyle.alignment = TextAnchor.MiddleRight;
            timer += Time.deltaTime;
            // Alpha equals timer % 3 for the first two seconds, then falls from 1 to 0 over the
            // third; for example, timer 2.5 gives 3 - 2.5 = 0.5.
            if (timer % 3f < 2f)
            {
                guiStyle.normal.textColor = new Color(fontColor.r, fontColor.g, fontColor.b, timer % 3f);
            }
            else
            {
                guiStyle.normal.textColor = new Color(fontColor.r, fontColor.g, fontColor.b, 3f - (timer % 3f));
            }
            // The object is destroyed when timer reaches 3, so the wrap of % 3 is never shown.
            if (timer >= 3f)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public IEnumerator WriteCoroutine()
    {
        message = LocalizationDictionary.Translate(message);
        yield return new WaitForSeconds(1f / 100f);
    }

    void OnGUI()
    {
        // A zero-sized rect makes position the point that the middle-right alignment places the
        // text against.
        GUI.Label(new Rect(Screen.width * position.x, Screen.height * position.y, 0f, 0f), message, guiStyle);
    }
}
