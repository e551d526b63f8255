/*
 * Runs the touch controls for the colour-master role. A touch that starts on a usable
 * ColourMasterGUI icon either toggles the panel's "show" animation or picks a function and spawns
 * a reticle that follows the finger. Releasing calls Activate at that point if CanBePlaced allows
 * it; otherwise the reticle flies back to its icon. A quick swipe with nothing selected sets
 * levelManager.backplane by the swipe's main direction. Each activation puts every icon on its
 * global cooldown, and auto-scroll starts two seconds after Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ColourMaster : MonoBehaviour
{
	public float initialPosX;
	public float movementX;
	public float barMoveSeconds;

	public GameObject playerPrefab;
	public GameObject bombPrefab;
	public GameObject paintBrushPrefab;
	public GameObject backPlaneLeftPrefab;
	public GameObject backPlaneRightPrefab;
	public GameObject backPlaneUpPrefab;
	public GameObject backPlaneDownPrefab;
	public GameObject controlsSwapParticleObject;
	public GameObject lightningParticleObject;
	public GameObject grayscaleParticleObject;
	
	public GameObject reticle;
	public GameObject blobReticle;
	public Sprite normalReticleSprite;
	public Sprite negativeReticleSprite;
	
	public GameObject expandPrefab;

	public float grayManTime = 6;
	public float bombDelay = 5;
	public float paintBrushDelay = 5;
	public float lightningDelay = 3;
	public float blackWhiteDelay = 3;
	public float reverseControlsDelay = 3;

	public Animator parentAnimator;

	LevelManager levelManager;

	/// <summary>
	/// nothing means no icon is being dragged. Any other value means movingIcon and selectedObject
	/// are set.
	/// </summary>
	MasterFunctions selectedFunction = MasterFunctions.nothing;
	ColourMasterGUI selectedObject;

	/// <summary>
	/// Holds last frame's touch state, so Update can tell a press, a hold and a release apart.
	/// </summary>
	bool touching = false;
	bool expanded = false;
	GameObject expandObject;
	
	Vector3 firstTouchPos;
	Vector3 lastTouchPos;
	/// <summary>
	/// Seconds since the current touch began, used to tell a swipe from a slow drag.
	/// </summary>
	float touchingTime;
	
	Vector3 cameraOriginal;
	Vector3 cameraMovement;

	GameObject movingIcon;
	SpriteRenderer movingIconSpriteRenderer;

	ColourMasterGUI megaphone;

	/// <summary>
	/// Cached from the bomb prefab's SphereCollider and used for the placement checks in Activate.
	/// </summary>
	float bombRadius;

	void Start()
	{
		// Moves the grandparent under the main camera so the panel follows the view.
		transform.parent.parent = Camera.main.transform;
		parentAnimator.SetBool("show", true);
		levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
		bombRadius = bombPrefab.GetComponent<SphereCollider>().radius;
		StartCoroutine("TriggerAutoScroll");
	}

	void Update()
	{
		if(touching)
		{
			touchingTime += Time.deltaTime;	
		}
		// Press edge: the touch is down now but was not last frame, and nothing is already
		// selected.
		if(InputParser.GetTouching() && !touching && selectedFunction == MasterFunctions.nothing)
		{
			touchingTime = 0;
			firstTouchPos = InputParser.GetTouchPos();
			
			RaycastHit hit;
			// Casts along +z from the touch point to find the icon under the finger.
			if(Physics.Raycast(InputParser.GetTouchPos(), Vector3.forward, out hit))
			{
				if(hit.collider.gameObject.GetComponent<ColourMasterGUI>()) 
				{
					ColourMasterGUI desiredObject = hit.collider.gameObject.GetComponent<ColourMasterGUI>();
					if(desiredObject.Usable())
					{
						// Functions 0 and 1 only open or close the panel. Any higher value starts
						// a drag.
						switch((int)(desiredObject.function))
						{
						case 0:
							parentAnimator.SetBool("show", true);
							break;
						case 1:
							parentAnimator.SetBool("show", false);
							break;
						default:
							if((int)(desiredObject.function) > 0)
							{
								selectedFunction = desiredObject.function;
								
								// Icons with a colour number (paint colours) get the blob reticle.
								GameObject movingIconPrefab = desiredObject.colorNum > -1 ? blobReticle : reticle;

								movingIcon = Instantiate(movingIconPrefab, hit.collider.transform.position, hit.collider.transform.rotation);
								movingIconSpriteRenderer = movingIcon.GetComponentInChildren<SpriteRenderer>();
								
								selectedObject = desiredObject;
								parentAnimator.SetBool("show", false);
							}
							break;
						}
					}
				}
			}
		}
		else if(InputParser.GetTouching() && touching)
		{
			// While holding, the reticle sprite shows on each frame whether the current spot is
			// valid.
			lastTouchPos = InputParser.GetTouchPos();
			if(movingIcon)
			{
				movingIconSpriteRenderer.sprite = CanBePlaced() ? normalReticleSprite : negativeReticleSprite;
			}
		}
		else if(!InputParser.GetTouching() && touching)
		{
			if(selectedFunction != MasterFunctions.nothing)
			{
				if(CanBePlaced())
				{
					// The effect lands 10 units along +z from the touch point.
					Activate(lastTouchPos+Vector3.forward*10f);
				}
				else
				{
					// On a failed drop the icon's Use is not called, so it gets no cooldown and
					// the panel reopens.
					if(selectedFunction != MasterFunctions.paintBrush) 
					{	
						movingIconSpriteRenderer.sprite = normalReticleSprite;
					}
					movingIcon.GetComponent<MoveTowards>().Initialize(selectedObject.gameObject, 50, true);
					movingIcon = null;
					movingIconSpriteRenderer = null;
					selectedFunction = MasterFunctions.nothing;

					parentAnimator.SetBool("show", true);
				}
			}
			else
			{
				// A swipe counts only if the touch was released within 1 second and moved more
				// than 3 units. For example, a movement of (5, -2) has a larger x part with x > 0,
				// so the right backplane is used. A movement of (1, -4) has length about 4.1 and y
				// < 0, so the down backplane is used.
				if(touchingTime < 1f)
				{
					Vector3 movement = lastTouchPos-firstTouchPos;
					if(movement.magnitude > 3f)
					{
						if(Mathf.Abs(movement.x) > Mathf.Abs(movement.y))
						{
							if(movement.x > 0)
							{
								levelManager.backplane = backPlaneRightPrefab;
							}
							else
							{
								levelManager.backplane = backPlaneLeftPrefab;
							}
						}
						else
						{
							if(movement.y > 0)
							{
								levelManager.backplane = backPlaneUpPrefab;
							}
							else
							{
								levelManager.backplane = backPlaneDownPrefab;
							}
						}	
					}
				}
			}
		}

		// Stored last so the next frame compares against this frame's state.
		touching = InputParser.GetTouching();
		if(selectedFunction != MasterFunctions.nothing && touching)
		{
			// Kept one unit along +z from the touch point.
			movingIcon.transform.position = InputParser.GetTouchPos()+Vector3.forward;
		}
	}

	/// <summary>
	/// Bomb and grayMan fail if the radius-1 cast, started 20 units behind, hits any tag other than
	/// the four listed. Paint fails if a ForceZone or AlignmentZone lies within 1 unit of the drop
	/// point. Every other function always passes.
	/// </summary>
	private bool CanBePlaced()
	{
		if(selectedFunction == MasterFunctions.bomb || selectedFunction == MasterFunctions.grayMan)
		{
			RaycastHit[] allHits = Physics.SphereCastAll(new Ray(lastTouchPos+Vector3.back*20f, Vector3.forward), 1f);
			foreach(RaycastHit hit in allHits)
			{
				var hitTag = hit.collider.gameObject.tag;
				if(hitTag == "Player" || hitTag == "PowerUp" || hitTag == "Backplane" || hitTag == "ColourmasterGUI")
				{
					continue;
				}
				else
				{
					return false;
				}
			}
		}
		if(selectedFunction == MasterFunctions.paintBrush)
		{
			Collider[] allColliders = Physics.OverlapSphere(lastTouchPos+Vector3.forward*10f, 1f);
			for(int i=0; i < allColliders.Length; i++)
			{
				if(allColliders[i].gameObject.tag == "ForceZone" || allColliders[i].gameObject.tag == "AlignmentZone")
				{
					return false;
				}
			}
		}
		return true;
	}

	private void Activate(Vector3 position)
	{
		switch(selectedFunction)
		{
		case MasterFunctions.bomb:
			// canPlace ends false only when the sphere overlaps colliders, every overlapped
			// collider is a ForceZone or AlignmentZone, and the cast hits none of the listed
			// objects.
			bool canPlace = false;
			if(!Physics.CheckSphere(position, bombRadius))
			{
				canPlace = true;
			}
			Collider[] allColliders = Physics.OverlapSphere(position, bombRadius);
			for(int i=0; i < allColliders.Length; i++)
			{
				if(allColliders[i].gameObject.tag != "ForceZone" && allColliders[i].gameObject.tag != "AlignmentZone")
				{
					canPlace = true;
				}
			}
			RaycastHit[] raycasts = Physics.SphereCastAll(new Ray(position+Vector3.back*20f, Vector3.forward), bombRadius);
			foreach(RaycastHit hit in raycasts)
			{
				var hitTag = hit.transform.gameObject.tag;
				if(hitTag == "Player" || hit.transform.gameObject.name == "Waterfall" || hitTag == "ForceZone" || hitTag == "AlignmentZone")
				{
					canPlace = true;
				}
			}
			if(canPlace)
			{
				GameObject bomb = Instantiate(bombPrefab, position, transform.rotation);
				// The detonation time is twice the delay: a bombDelay of 5 gives 10.
				bomb.GetComponent<Bomb>().detonationTime = bombDelay*2f;
				selectedObject.Use();
			}
			break;
			
		case MasterFunctions.grayMan:
			// Removes the controller's current player objects before spawning the timed
			// replacement.
			GameObject[] previousPlayers = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject player in previousPlayers)
			{
				if(player.GetComponent<MovementController>().playerNum == InputParser.GetGamePad())
				{
					GameObject.Destroy(player);
				}
			}
			GameObject newPlayer = Instantiate(playerPrefab, position, Quaternion.identity);
			newPlayer.GetComponent<MovementController>().playerNum = InputParser.GetGamePad();
			newPlayer.AddComponent<Suicide>().seconds = grayManTime;
			Platform[] platforms = FindObjectsOfType(typeof(Platform)) as Platform[];
			foreach(Platform platform in platforms)
			{
				// Platforms keep their own player lists, so they must see the new object.
				platform.RefreshPlayerList();
			}
			selectedObject.Use();
			break;
			
		case MasterFunctions.paintBrush:
			SoundManager.Play("Colourmaster/PaintBlob", false);
			// Placed one unit further along +z than the other effects, and tinted with the icon's
			// colour number.
			GameObject paintBrushObject = Instantiate(paintBrushPrefab, position+Vector3.forward, Quaternion.identity);
			paintBrushObject.GetComponentInChildren<BackPlane>().SetColor(selectedObject.colorNum);
			selectedObject.Use();
			break;

		case MasterFunctions.lightning:
			// Gives the controller's player a lightning powerup that lasts lightningDelay. The
			// particle object is parented to the camera one unit ahead.
			GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(InputParser.GetGamePad(), PowerupTypes.lightning, lightningDelay, true);
			GameObject lightningParticleController = Instantiate(lightningParticleObject, Camera.main.transform.position+new Vector3(0,0,1), Quaternion.identity);
			lightningParticleController.transform.parent = Camera.main.transform;
			selectedObject.Use();
			break;
			
		case MasterFunctions.blackWhite:
			GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(InputParser.GetGamePad(), PowerupTypes.grayScale, blackWhiteDelay, true);
			GameObject grayScaleParticleController = Instantiate(grayscaleParticleObject, Camera.main.transform.position+new Vector3(0,0,1), Quaternion.identity);
			grayScaleParticleController.transform.parent = Camera.main.transform;
			selectedObject.Use();
			break;
		case MasterFunctions.reverseControls:
			// Applies shakeControls to every object tagged Player.
			GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject player in allPlayers)
			{
				GameObject.Find("_LevelManager").GetComponent<PowerupsController>().GetAPowerup(player.GetComponent<MovementController>().playerNum, PowerupTypes.shakeControls, reverseControlsDelay, true);
			}
			GameObject controlSwapParticleController = Instantiate(controlsSwapParticleObject, Camera.main.transform.position+new Vector3(0,0,1), Quaternion.identity);
			controlSwapParticleController.transform.parent = Camera.main.transform;
			selectedObject.Use();
			break;
		}
		// Runs even when a bomb was not placed, so every icon still gets the short global
		// cooldown.
		ColourMasterGUI[] icons = FindObjectsOfType(typeof(ColourMasterGUI)) as ColourMasterGUI[];
		foreach(ColourMasterGUI icon in icons)
		{
			icon.GlobalCooldown();
		}
		Destroy(movingIcon);
		selectedFunction = MasterFunctions.nothing;
		if(!parentAnimator)
		{
			// Fetched from the parent again if the reference has been lost.
			parentAnimator = transform.parent.GetComponent<Animator>();
		}
		parentAnimator.SetBool("show", true);
		selectedObject = null;
	}


	IEnumerator TriggerAutoScroll()
	{
		yield return new WaitForSeconds(2);
		levelManager.TriggerAutoScroll(true, 0, Vector3.zero);
	}
}
