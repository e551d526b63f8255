/*
 * Switches a sprite's or text mesh's colour depending on whether OnMouseOver set the hover flag
 * since the last Update. Hovers are ignored while ClickCheck's cooldown is above zero.
 */
using UnityEngine;

public class MouseOverVisibility : MonoBehaviour 
{
	public Color colourWhenSelected = new Color(0, 0, 0, 0);
	public Color colourWhenUnselected = new Color(0, 0, 0, 0);

	private bool changesColour;
	private SpriteRenderer sprite;
	private TextMesh textMesh;

	private bool mouseOn;
	
	private void Start() 
	{

		if (colourWhenSelected != new Color(0, 0, 0, 0))
		{
			changesColour = true;
		}

		sprite = GetComponent<SpriteRenderer>();
		textMesh = GetComponent<TextMesh>();
	}

	private void Update()
	{
		if (mouseOn)
		{
			if (changesColour && sprite)
			{
				sprite.color = colourWhenSelected;
			}
			if (changesColour && textMesh)
			{
				textMesh.color = colourWhenSelected;
			}
		}
		else
		{
			if (changesColour && sprite)
			{
				sprite.color = colourWhenUnselected;
			}
			if (changesColour && textMesh)
			{
				textMesh.color = colourWhenUnselected;
			}
		}

		// The flag is consumed each frame, so the selected colour holds only while OnMouseOver
		// keeps setting it.
		mouseOn = false;
	}

	private void OnMouseOver()
	{
		if (ClickCheck.clickCooldown <= 0)
		{
			mouseOn = true;
		}
	}
}
