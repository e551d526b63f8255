/*
 * Tints this object's sprite, or its renderer's material if it has no SpriteRenderer, every frame
 * with the colour CostumesManager gives for the player number read from the lookAt object. That
 * number comes from a MovementController or a CharacterSelect on lookAt, whichever is found first.
 * Start calls Initialize, and other code may call it sooner to supply lookAt.
 */
using UnityEngine;

public class ColoredObject : MonoBehaviour
{
	/// <summary>
	/// -1 means no player was found, and Update then does nothing.
	/// </summary>
	int playerNum = -1;
	public GameObject lookAt;
	
	public Sprite[] textureBasedOnPlayer;

	public bool actuallyDontChangeColor;
	public float transparency;

	SpriteRenderer sprite;
	CostumesManager costumesManager;

	public bool white;

	bool initialized;

	void Start() 
	{
		Initialize();
	}
	
	/// <summary>
	/// Lookups run only while their fields are null, and newLookAt is used only if no lookAt is set
	/// yet, so calling this twice keeps the first target.
	/// </summary>
	public void Initialize(GameObject newLookAt = null)
	{
		if(sprite == null)
		{
			sprite = gameObject.GetComponent<SpriteRenderer>();
		}
		if(costumesManager == null)
		{
			costumesManager = GameManager.instance.GetComponent<CostumesManager>();
		}

		if(lookAt == null && newLookAt != null)
		{
			lookAt = newLookAt;
		}

		// If lookAt has both components, MovementController's playerNum wins.
		if(lookAt && lookAt.GetComponent<MovementController>())
		{
			playerNum = lookAt.GetComponent<MovementController>().playerNum; 
		}
		else if(lookAt && lookAt.GetComponent<CharacterSelect>())
		{
			playerNum = lookAt.GetComponent<CharacterSelect>().playerNum;
		}
		initialized = true;
	}

	void Update() 
	{
		if(playerNum != -1 && lookAt && initialized)
		{
			if(!actuallyDontChangeColor)
			{
				if(!white)
				{
					ChangeColor(costumesManager.GetColor(playerNum));	
				}
				else
				{
					ChangeColor(Color.grey);
				}
			}
			// The sprite swap still happens when actuallyDontChangeColor is set, because it sits
			// outside that check.
			if(textureBasedOnPlayer.Length > 0)
			{
				sprite.sprite = textureBasedOnPlayer[playerNum];
			}
		}
	}
	
	public void ChangeColor(Color color)
	{
		int gamePadNumber = InputParser.GetGamePad()==-1 ? 0 : InputParser.GetGamePad();
		// The colour is left as it is for the player whose number matches the gamepad in RunTeam
		// mode. A gamepad of -1 is treated as 0.
		if(playerNum != gamePadNumber || GameManager.instance.gameMode!=(int)gameModes.RunTeam)
		{
			// Only alpha is reduced: with transparency 0.25, an opaque colour ends at alpha 0.75.
			color = color - new Color(0,0,0,transparency); 
			if(sprite != null)
			{
				sprite.color = color;
			}
			else
			{
				GetComponent<Renderer>().material.color = color;
			}
		}
	}

	public void GoWhite()
	{
		white = true;
	}

	/// <summary>
	/// Uses the same gate as ChangeColor, so in RunTeam mode the matching player's object stays
	/// white once GoWhite has run.
	/// </summary>
	public void GoColor()
	{
		int gamePadNumber = InputParser.GetGamePad()==-1 ? 0 : InputParser.GetGamePad();
		if(playerNum != gamePadNumber || GameManager.instance.gameMode != (int)gameModes.RunTeam)
		{
			white = false;
		}
	}
}
