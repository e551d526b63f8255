/*
 * Swaps a SpriteRenderer's sprite for the language variant of a named image in Resources. Start
 * caches the renderer and loads once, and LocalizationDictionary.ChangeLanguage calls Load again
 * on each active instance.
 */
using UnityEngine;

public class LocalizedImage : MonoBehaviour
{
    public string spriteName;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        Load();
    }

    public void Load()
    {
        Sprite newSprite = (Sprite)Resources.Load(GetImagePath(spriteName), typeof(Sprite));
        // A missing variant, or a Load before Start has cached the renderer, leaves the current
        // sprite in place.
        if (newSprite != null && spriteRenderer != null)
            spriteRenderer.sprite = newSprite;
    }
    
    /// <summary>
    /// Appends a language suffix to "Sprites/&lt;name&gt;"; English and any other value get none.
    /// Example: "logo" in German gives "Sprites/logo_DE".
    /// </summary>
    public static string GetImagePath(string imageName)
    {
        string finalPath = "Sprites/" + imageName;
        switch (LocalizationDictionary.language)
        {
            case Language.French:
				finalPath += "_FR";
                break;
            case Language.Italian:
				finalPath += "_IT";
                break;
            case Language.German:
				finalPath += "_DE";
                break;
            case Language.Spanish:
				finalPath += "_ES";
                break;
            case Language.Japanese:
				finalPath += "_JA";
                break;
        }
		return finalPath;
    }

}
