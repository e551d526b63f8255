/*
 * Drives a TextMesh that shows translated text and switches to Japanese fonts. Write first swaps
 * the font between GameManager's matching Latin and Japanese slots. Once LocalizationDictionary is
 * initialized, it then runs WriteCoroutine, which sets the mesh text to a key symbol, the raw
 * string or its translation, and stores the raw string in text.
 * LocalizationDictionary.ChangeLanguage rewrites every active instance from that stored text.
 */
using UnityEngine;
using System.Collections;

public class LocalizedText : MonoBehaviour
{
    public float sizeMultiplierJp = 0.33333334f;
    public float lineSpaceMultiplierJp = 1.5f;
    public string text;
    public bool dontChangeFontInJp;
    public bool dontTranslateInJp;
    public bool alternateText;
    public bool getLevelName;
	public bool keyName;

    private TextMesh textMesh;

    private void Start()
    {
		// Before the first ChangeLanguage nothing is written here; that call later writes this
		// instance from text. Strings shorter than two characters are skipped.
		if(!textMesh && LocalizationDictionary.initialized)
		{
			textMesh = GetComponent<TextMesh>();
			LevelManager level = GameObject.FindObjectOfType<LevelManager>();
			if (getLevelName && level != null)
				text = level.levelName;
			if (text != null && text.Length > 1)
				Write(text);
		}
    }

    public void Write(string newText, bool notTranslated = false, Language forceLanguage = Language.none)
    {
        if (!textMesh)
        {
            textMesh = GetComponent<TextMesh>();
            FindObjectOfType<LevelManager>();
        }
        Language displayLanguage = (forceLanguage == Language.none ? LocalizationDictionary.language : forceLanguage);
        if (textMesh && !dontChangeFontInJp)
        {
            if (displayLanguage == Language.Japanese)
            {
                // fonts, jpFonts, fontMaterials and jpFontMaterials are matched by position, so
                // slot i of each must belong together.
                for (int i = 0; i < GameManager.instance.fonts.Length; i++)
                {
                    if (textMesh.font == GameManager.instance.fonts[i])
                    {
                        // The scale factor is sizeMultiplierJp times fontSize/40: at fontSize 40
                        // characters shrink to a third, at 80 to two thirds. A second Japanese
                        // Write does not shrink again, because the font no longer equals fonts[i].
                        textMesh.characterSize *= (sizeMultiplierJp * (textMesh.fontSize / 40f));
                        textMesh.lineSpacing = 1f;
                        textMesh.font = GameManager.instance.jpFonts[i];
                        textMesh.GetComponent<Renderer>().material.SetTexture("_MainTex", GameManager.instance.jpFontMaterials[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < GameManager.instance.fonts.Length; i++)
                {
                    if (textMesh.font == GameManager.instance.jpFonts[i])
                    {
                        // Divides by the same factor to undo the shrink, which restores the size
                        // only if fontSize has not changed in between.
                        textMesh.characterSize /= (sizeMultiplierJp * (textMesh.fontSize / 40f));
                        textMesh.font = GameManager.instance.fonts[i];
                        textMesh.GetComponent<Renderer>().material.SetTexture("_MainTex", GameManager.instance.fontMaterials[i]);
                    }
                }
            }
        }
		if(LocalizationDictionary.initialized)
		{
        	// StartCoroutine runs WriteCoroutine up to its first yield at once, so the mesh text
        	// is set before text is updated and before Write returns.
        	StartCoroutine(WriteCoroutine(newText, notTranslated));
        	text = newText;
		}
    }

    public IEnumerator WriteCoroutine(string newText, bool notTranslated = false)
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TextMesh>();
        }
		// The "alt " prefix only changes the dictionary key; the keyName and untranslated paths
		// still use newText.
		string currentText = alternateText ? "alt " + newText : newText;
		if(keyName)
		    textMesh.text = TranslateKeyName(newText);
		else if (notTranslated || (dontTranslateInJp && LocalizationDictionary.language == Language.Japanese))
        {
            textMesh.text = newText;
        } else
        {
            textMesh.text = LocalizationDictionary.Translate(currentText);
        }
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Clears only the mesh; text keeps its value, so a later language change writes it back.
    /// </summary>
    public void Erase()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TextMesh>();
        }
        textMesh.text = "";
    }
	
	/// <summary>
	/// Maps key names to the symbol they stand for, for example "Comma" to ",". Keypad keys keep a
	/// "Keypad" prefix, and unmatched names such as "Space" come back unchanged.
	/// </summary>
	public string TranslateKeyName(string newText)
	{
		switch(newText)
		{
			case "Plus":
				return "+";
			case "Comma":
				return ",";
			case "Hash":
				return "#";
			case "Exclaim":
				return "!";
			case "Quote":
				return "\'";
			case "Dollar":
				return "$";
			case "Ampersand":
				return "&";
			case "Left Parenthesis":
				return "(";
			case "Right Parenthesis":
				return ")";
			case "Asterisk":
				return "*";
			case "Minus":
				return "-";
			case "Period":
				return ".";
			case "Slash":
				return "/";
			case "Colon":
				return ":";
			case "Semicolon":
				return ";";
			case "Less":
				return "<";
			case "Equals":
				return "=";
			case "Question":
				return "?";
			case "At":
				return "@";
			case "LeftBracket":
				return "[";
			case "RightBracket":
				return "]";
			case "Backslash":
				return "\\";
			case "Caret":
				return "^";
			case "Underscore":
				return "_";
			case "BackQuote":
				return "`";
			case "Greater":
				return ">";
			case "KeypadPeriod":
				return "Keypad.";
			case "KeypadDivide":
				return "Keypad/";
			case "KeypadMultiply":
				return "Keypad*";
			case "KeypadMinus":
				return "Keypad-";
			case "KeypadEquals":
				return "Keypad=";
			case "KeypadPlus":
				return "Keypad+";
			default:
				return newText;
		}
	}
}
