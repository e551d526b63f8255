/*
 * Colours this object's sprite and text each frame to follow the state of the linked
 * MenuObjectControls. Start caches whichever of a SpriteRenderer and a TextMesh exist, and any
 * colour write to a missing one is skipped. When a keyboard selected colour is set and
 * MenuObjectSettings.controlsType is false, only two colours are used: the keyboard unselected
 * colour for the unselected state and the keyboard selected colour for every other state.
 * Otherwise each of the three states gets its own colour.
 */
using UnityEngine;

public class ControlsVisibility : MonoBehaviour
{
    public Color unselectedColour;
    public Color selectedColour;
    public Color activeColour;

    public MenuObjectControls menuObjectControls;

    // in case of keyboard needs special coloring
    public Color keyboardSelectedColour;
    public Color keyboardUnselectedColour;

    private SpriteRenderer spriteRenderer;
    private TextMesh textMesh;

	void Start ()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        textMesh = GetComponent<TextMesh>();
	}
	
	void Update ()
    {
		if (menuObjectControls != null)
        {
            // Leaving keyboardSelectedColour equal to Color.clear turns the two-colour keyboard
            // mode off, so the object always uses the three state colours.
            if (keyboardSelectedColour != Color.clear && MenuObjectSettings.controlsType == false)
            {
                if (menuObjectControls.GetState() == SetControlsStates.unselected)
                {
                    if (spriteRenderer)
                    {
                        spriteRenderer.color = keyboardUnselectedColour;
                    }
                    if (textMesh)
                    {
                        textMesh.color = keyboardUnselectedColour;
                    }
                }
                else
                {
                    if (spriteRenderer)
                    {
                        spriteRenderer.color = keyboardSelectedColour;
                    }
                    if (textMesh)
                    {
                        textMesh.color = keyboardSelectedColour;
                    }
                }
            }
            else
            {
                // Any state other than these three leaves the colours as set on an earlier frame.
                switch (menuObjectControls.GetState())
                {
                    case SetControlsStates.active:
                        if (spriteRenderer)
                        {
                            spriteRenderer.color = activeColour;
                        }
                        if (textMesh)
                        {
                            textMesh.color = activeColour;
                        }
                        break;
                    case SetControlsStates.selected:
                        if (spriteRenderer)
                        {
                            spriteRenderer.color = selectedColour;
                        }
                        if (textMesh)
                        {
                            textMesh.color = selectedColour;
                        }
                        break;
                    case SetControlsStates.unselected:
                        if (spriteRenderer)
                        {
                            spriteRenderer.color = unselectedColour;
                        }
                        if (textMesh)
                        {
                            textMesh.color = unselectedColour;
                        }
                        break;

                }
            }
            
        }
       
	}
}
