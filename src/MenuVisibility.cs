/*
 * Drives one menu element's look from the selection state of a watched MenuObject, which is itself
 * by default, and of any extra MenuObjects. Each frame, Update reads that state and starts either
 * a slide-out-and-settle animation or a slide back. It also toggles the animator, particles and
 * colours. The visibility flag is then narrowed by controller count, game mode, DLC and volume
 * conditions and applied to the renderer. Start caches components and rest positions through
 * UpdatePositions, and it zeroes any volume threshold it cannot check.
 */
using UnityEngine;

public class MenuVisibility : MonoBehaviour 
{
	public bool invisibleWhenSelected;
	public bool invisibleWhenUnselected;
	public bool visibleUnderExtraordinaryCircumstances;
	public int withAmountOfControllers;
	/// <summary>
	/// A positive threshold hides the element while the watched settings object's volume is below
	/// it, and zero disables the check.
	/// </summary>
	public float hideIfVolumeLowerThan;
	public float hideIfVolumeHigherThan;
	public bool moveWhenSelect;
	public int[] visibleInGameModes;
	public bool dontMove;
	public bool animated;
	/// <summary>
	/// The pop offsets derive from this value: 0.5 gives a settle point 0.5 and a peak 0.75 up and
	/// right of the rest position.
	/// </summary>
	public float popDistance = 0.5f;
	public GameObject particlesObject;
	public SpriteRenderer galleryLockedSymbol;
	public bool justTurnOffGameObject;
	public GameObject lookAt;
	public MenuObject[] alsoLookAt;
	public bool write;
	public Color colourWhenSelected = new Color(0, 0, 0, 0);
	public Color colourWhenUnselected = new Color(0, 0, 0, 0);
	public string movieName = "";

	public DownloadableContent hideWithDlc;
	public bool careAboutCollider;

	private bool movingUp;
	private bool movingDown;
	private bool disPopping;
	private Renderer renderedThing;
	private Vector3 originalPosition;
	private Vector3 targetPosition;
	private Vector3 popPosition;
	/// <summary>
	/// Accumulates frame time, and animation steps run only on frames where it has reached 0.01
	/// seconds, after which it resets.
	/// </summary>
	private float timeCounter;
	private GameObject particles;
	private GameManager gameManager;
	private bool changesColour;
	private SpriteRenderer sprite;
	private TextMesh textMesh;
	private float timeSelected;
	private MenuObject lookAtMenuObject;
	private MenuObjectSettings settingsObject;

	private void Start() 
	{
		gameManager = GameManager.instance;

		if (lookAt == null)
		{
			lookAt = gameObject;
		}

		lookAtMenuObject = lookAt.GetComponent<MenuObject>();

		renderedThing = GetComponent<Renderer>();
		if (renderedThing == null)
		{
			renderedThing = GetComponent<MeshRenderer>();
		}
		sprite = GetComponent<SpriteRenderer>();
		textMesh = GetComponent<TextMesh>();

		// Colour switching turns on only when colourWhenSelected differs from fully transparent
		// black; colourWhenUnselected alone never enables it.
		if (colourWhenSelected != new Color(0, 0, 0, 0))
		{
			changesColour = true;
		}

		UpdatePositions();

		if (movieName != "")
		{
			AudioSource audioSource = GetComponent<AudioSource>();
			if (!audioSource)
			{
				audioSource = gameObject.AddComponent<AudioSource>();
			}
			audioSource.spatialBlend = 0;
		}

		if (hideIfVolumeLowerThan > 0)
		{
			settingsObject = lookAt.GetComponent<MenuObjectSettings>();
			// Zeroing the threshold when lookAt has no MenuObjectSettings keeps Update from
			// calling GetVolume on a null settingsObject.
			if (settingsObject == null)
			{
				hideIfVolumeLowerThan = 0;
			}
		}
		if (hideIfVolumeHigherThan > 0)
		{
			settingsObject = lookAt.GetComponent<MenuObjectSettings>();
			if (settingsObject == null)
			{
				hideIfVolumeHigherThan = 0;
			}
		}
		
		// A gallery id whose first underscore-separated part is ACHV is checked as an achievement
		// by its second part. Any other id is checked whole with UnlockTracker, and the result
		// sets the lock symbol.
		if (galleryLockedSymbol && lookAtMenuObject.galleryItem.Length > 1)
		{
			string[] s = lookAtMenuObject.galleryItem.Split(new char[]{'_'});
			
			if (s[0] == "ACHV")
			{
				galleryLockedSymbol.enabled = AchievementTracker.GetAchievement(s[1]);
			}
			else
			{
				galleryLockedSymbol.enabled = UnlockTracker.GetUnlocked(lookAtMenuObject.galleryItem);
			}
		}
	}
	
	private void Update()
	{
		timeCounter += Time.deltaTime;

		// Each step moves 0.6 of popDistance diagonally, which is 0.3 for 0.5, because the float
		// multiply runs before the division. Once x reaches popPosition it snaps there and hands
		// over to the settle phase.
		if (movingUp && timeCounter >= 0.01f && !disPopping)
		{
			if (!dontMove && transform.position.x < popPosition.x)
			{
				transform.position += new Vector3(popDistance * 3/5, popDistance * 3/5, 0);
				if (transform.position.x >= popPosition.x)
				{
					transform.position = popPosition;
					disPopping = true;
					movingUp = false;
				}
			}
		}
		if (movingDown && timeCounter >= 0.01f)
		{
			if (!dontMove && transform.position.x > originalPosition.x)
			{
				transform.position -= new Vector3(popDistance * 3/5, popDistance * 3/5, 0);
				if (transform.position.x <= originalPosition.x)
				{
					transform.position = originalPosition;
				}
			}
		}
		// The settle phase moves back by 3/40 of popDistance per step. With 0.5 it goes from 0.75
		// down to 0.5 in steps of 0.0375, taking seven steps, and the seventh snaps to
		// targetPosition.
		if (disPopping && timeCounter >= 0.01f)
		{
			if (!movingUp && !dontMove && transform.position.x > targetPosition.x)
			{
				transform.position -= new Vector3(popDistance * 3/40, popDistance * 3/40, 0);
				if (transform.position.x <= targetPosition.x)
				{
					transform.position = targetPosition;
				}
			}
		}
		
		if (timeCounter >= 0.01f)
		{
			timeCounter = 0;
		}
		
		bool on = true;
		
		// on starts true and every later check can only clear it, except this one, which replaces
		// it with the watched object's flag.
		if (visibleUnderExtraordinaryCircumstances)
		{
			on = lookAtMenuObject.extraordinaryCircumstances;
		}
		
		bool selected = false;
		bool unselected = false;
		
		if (lookAtMenuObject)
		{
			selected = lookAtMenuObject.selected;
			unselected = !(lookAtMenuObject.selected);
		}
		
		if (alsoLookAt != null && alsoLookAt.Length > 0)
		{
			foreach (MenuObject m in alsoLookAt)
			{
				selected = selected || m.selected;
				unselected = selected || !(m.selected);
			}
		}
		
		if (selected)
		{
			movingDown = false;
			if (moveWhenSelect && !movingUp && !disPopping)
			{
				movingUp = true;
			}
			
			if (invisibleWhenSelected)
			{
				on = false;
			}
			
			if (animated && GetComponent<Animator>())
			{
				GetComponent<Animator>().SetBool("activate", true);
				if (Application.loadedLevel == gameManager.gameSettingsNumber)
				{
					FindObjectOfType<ClickCheck>().Stop();
				}
			}
			
			if (particlesObject && !particles)
			{
				particles = Instantiate(particlesObject, transform.position + new Vector3(0,0,-2), transform.rotation);
			}
			
			if (changesColour && sprite)
			{
				sprite.color = colourWhenSelected;
			}
			if (changesColour && textMesh)
			{
				textMesh.color = colourWhenSelected;
			}
		}
		else if (unselected)
		{
			movingUp = false;
			// Clearing both outward phases lets a deselect interrupt a pop midway and slide back
			// from wherever the object is.
			disPopping = false;
			if (moveWhenSelect && !movingDown)
			{
				movingDown = true;
			}
			
			if (invisibleWhenUnselected)
			{
				on = false;
			}
			
			if (animated && GetComponent<Animator>())
			{
				GetComponent<Animator>().SetBool("activate", false);
				if (Application.loadedLevel == gameManager.gameSettingsNumber)
				{
					FindObjectOfType<ClickCheck>().Play();
				}
			}
			
			if (particlesObject && particles)
			{
				Destroy(particles);
			}
			
			if (changesColour && sprite)
			{
				sprite.color = colourWhenUnselected;
			}
			if (changesColour && textMesh)
			{
				textMesh.color = colourWhenUnselected;
			}
			
			if (justTurnOffGameObject)
			{
				gameObject.SetActive(false);
			}
		}
		
		if (withAmountOfControllers > 1)
		{
			// Hides the element while fewer controllers are connected than required, and values of
			// 0 or 1 skip the check.
			on &= !(InputParser.ControllerCount() < withAmountOfControllers);
		}
		if (visibleInGameModes != null && visibleInGameModes.Length > 0)
		{
			bool inGameMode = false;
			foreach (int m in visibleInGameModes)
			{
				if (m == gameManager.gameMode)
				{
					inGameMode = true;
				}
			}
			on &= inGameMode;
		}
		
		if (hideWithDlc != DownloadableContent.none && UnlockTracker.dlcs.Contains(hideWithDlc))
		{
			on = false;
		}
		
		if (hideIfVolumeLowerThan > 0 && settingsObject.GetVolume() < hideIfVolumeLowerThan)
		{
			on = false;
		}
		if (hideIfVolumeHigherThan > 0 && settingsObject.GetVolume() > hideIfVolumeHigherThan)
		{
			on = false;
		}
		
		renderedThing.enabled = on;
		
		if (careAboutCollider && GetComponent<Collider>())
		{
			GetComponent<Collider>().enabled = on;
		}
	}
	
	/// <summary>
	/// Recaptures the current position as the rest point. Call it after moving the element from
	/// outside, or Update will slide it back toward the old positions.
	/// </summary>
	public void UpdatePositions()
	{
		originalPosition = transform.position;
		targetPosition = originalPosition + new Vector3(popDistance, popDistance, 0);
		popPosition = originalPosition + new Vector3(popDistance * 3/2, popDistance * 3/2, 0);
	}
}
