/*
 * Shows or hides this object's renderer each frame to match the state of the nearest
 * CharacterSelect above it, using one visibility flag per state, and can switch its tint through
 * ColoredObject. Start finds the renderer and the CharacterSelect once. Update first applies the
 * flag for the current state, then may hide the renderer again: when the player's costume code
 * differs from onlyWithCharacter, or, with hideIfColourmaster, when GameManager reports
 * IsItCMaster and this slot's player number equals InputParser.GetGamePad(). IsToBeShown returns
 * the per-state flag alone, for callers outside the frame loop.
 */
using UnityEngine;

public class CharacterSelectVisibility : MonoBehaviour
{
    public bool visibleFromStart;
    public bool visibleOnCharacterSelect;
    public bool visibleOnColorSelect;
    public bool visibleOnCostumeSelect;
    public bool visibleAfterConfirmation;

    public bool moveWhenSelect;

    public bool colorlessAtFirst;
    public bool hideIfColourmaster;
    public string onlyWithCharacter; // leave empty to avoid
    /// <summary>
    /// Typed as Renderer so it can hold either a SpriteRenderer or, as the fallback, a
    /// MeshRenderer; only enabled is ever used.
    /// </summary>
    private Renderer sprite;

    private CharacterSelect characterSelect;

	// Use this for initialization
	void Start ()
    {
        sprite = GetComponent<SpriteRenderer>();
        // Tries the parent, then the grandparent, then the great-grandparent, and keeps the first
        // CharacterSelect found; it looks no further up than that.
        characterSelect = transform.parent.GetComponent<CharacterSelect>();
        if (characterSelect == null)
        {
            characterSelect = transform.parent.parent.GetComponent<CharacterSelect>();
        }
        if (characterSelect == null)
        {
            characterSelect = transform.parent.parent.parent.GetComponent<CharacterSelect>();
        }
        if (sprite == null)
        {
            sprite = GetComponent<MeshRenderer>();
        }
        // The object starts white; Update keeps it white while inactive and gives it colour once
        // character selection begins.
        if (colorlessAtFirst)
        {
            GetComponent<ColoredObject>().GoWhite();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Each case writes enabled only when it differs from the flag. The colour, costume and
		// ready states leave the ColoredObject tint as it was last set.
		switch (characterSelect.state)
        {
            case CharacterSelectStates.inactive:
                if (colorlessAtFirst)
                {
                    GetComponent<ColoredObject>().GoWhite();
                }
                if (visibleFromStart && sprite.enabled == false)
                {
                    sprite.enabled = true;
                }
                else if (!visibleFromStart && sprite.enabled == true)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.characterSelect:
                if (colorlessAtFirst)
                {
                    GetComponent<ColoredObject>().GoColor();
                }
                if (visibleOnCharacterSelect && sprite.enabled == false)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnCharacterSelect && sprite.enabled == true)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.colourSelect:
                if (visibleOnColorSelect && sprite.enabled == false)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnColorSelect && sprite.enabled == true)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.costumeSelect:
                if (visibleOnCostumeSelect && sprite.enabled == false)
                {
                    sprite.enabled = true;
                }
                else if (!visibleOnCostumeSelect && sprite.enabled == true)
                {
                    sprite.enabled = false;
                }
                break;
            case CharacterSelectStates.ready:
                if (visibleAfterConfirmation && sprite.enabled == false)
                {
                    sprite.enabled = true;
                }
                else if (!visibleAfterConfirmation && sprite.enabled == true)
                {
                    sprite.enabled = false;
                }
                break;
        }
        // Runs after the switch so it can override a state whose flag says show. An empty
        // onlyWithCharacter skips the check; otherwise a costume code of "Y" against "X" hides the
        // object in every state.
        if (onlyWithCharacter != "" && sprite.enabled == true && GameManager.instance.GetComponent<CostumesManager>().GetCostume(characterSelect.playerNum).code != onlyWithCharacter)
        {
            sprite.enabled = false;
        }
        // Hides only when all of its conditions hold, and, like the check above, only ever turns
        // the renderer off.
        if (hideIfColourmaster && GameManager.instance.IsItCMaster() && characterSelect.playerNum == InputParser.GetGamePad() && sprite.enabled == true)
        {
            sprite.enabled = false;
        }
	}

    /// <summary>
    /// Ignores the onlyWithCharacter and colour-master checks that Update applies. For any state
    /// outside the five listed, it falls back to the renderer's current enabled value.
    /// </summary>
    public bool IsToBeShown() // to be used externally (in network manager)
    {
        switch (characterSelect.state)
        {
            default:
                return sprite.enabled;
            case CharacterSelectStates.inactive:
                return visibleFromStart;
            case CharacterSelectStates.characterSelect:
                return visibleOnCharacterSelect;
            case CharacterSelectStates.colourSelect:
                return visibleOnColorSelect;
            case CharacterSelectStates.costumeSelect:
                return visibleOnCostumeSelect;
            case CharacterSelectStates.ready:
                return visibleAfterConfirmation;
        }
    }
}
