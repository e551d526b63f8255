/*
 * Coloured background plane that takes its colour from GameManager, can follow the camera, drifts
 * slowly away and can sweep in with an animation. Start normalises the palette and plays the entry
 * animation chosen by transition; Update applies a colour while none is set, counts down lifetime
 * and turns the Animator off once it settles. SetColor(int) accepts indices 0 to 3 and falls back
 * to a random colour for anything else.
 */
using UnityEngine;

public class BackPlane : MonoBehaviour {

	//////////////////
	//Public Fields //
	//////////////////

	public int backNumber = -1;
	public ColourPalette palette = ColourPalette.shuffle;
	public bool followsCamera = true;
	/// <summary>
	/// -1 keeps the plane; a positive value is seconds until it is destroyed, and any other value
	/// destroys it on the next Update.
	/// </summary>
	public float lifetime = -1;
	public bool moveBack = true;
	public int transition;
	public bool autoInit;
	public bool disableAnimator;
	public bool useDefaultAnimation = true;

	///////////////////
	//Private Fields //
	///////////////////

	private bool initialized = false;
	private Color backColor ;
	private GameManager gameManager;
	private Animator myAnimator;

	// Use this for initialization
	void Start () {
		// The original palette, and the waterfall palette in RunTeam mode, become shuffle; the
		// same rule is applied again before every colour lookup.
		if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == (int)gameModes.RunTeam)) {
			palette = ColourPalette.shuffle;
		}


		if(useDefaultAnimation)
			InitAnimation();
		
		gameManager = GameManager.instance;
		myAnimator = GetComponent<Animator> ();
		if(autoInit) {
			// autoInit moves the plane 10 units along z and rotates it 270 degrees about x.
			transform.position += Vector3.forward * 10f;
			transform.rotation = Quaternion.Euler (270, 0, 0);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!initialized) {
			if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == (int)gameModes.RunTeam)) {
				palette = ColourPalette.shuffle;
			}
			// A Color still at its default all-zero value means none was applied; backNumber
			// starts at -1, which SetColor(int) turns into a random colour.
			if (backColor == new Color (0, 0, 0, 0)) {
				SetColor (backNumber);
			}
		}

		if (lifetime > 0) {
			lifetime -= Time.deltaTime;
		} else if(lifetime != -1){
			Destroy(gameObject);
		}

		if (moveBack) {
			// Adds 0.01 to z per second of play.
			transform.position += new Vector3(0, 0, Time.deltaTime / 100);
		}

		if(myAnimator != null && useDefaultAnimation)
		if(myAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base.BackplaneIdle")) {
			myAnimator.enabled = false;
		}

		if(myAnimator != null && disableAnimator)
			myAnimator.enabled = false;
	}

	///////////////////////////////
	//Public Methods //
	///////////////////////////////

	public void SetColor(){
		if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == (int)gameModes.RunTeam)) {
			palette = ColourPalette.shuffle;
		}

		if(!gameManager) {
			gameManager = GameManager.instance;
		}

		backNumber = gameManager.getRandBackColor ();
		backColor = gameManager.getColor (backNumber, palette);

		if (GetComponent<Renderer> ()) {
			GetComponent<Renderer> ().material.color = backColor;
		}
		if (followsCamera) {
			transform.parent = Camera.main.transform;
		}
		// Iterating a Transform visits direct children only, so deeper descendants keep their
		// colour.
		foreach(Transform childTransform in transform) {
			if(childTransform.GetComponent<Renderer>() != null) {
				childTransform.GetComponent<Renderer>().material.color = backColor;
			}
		}
	}
	
	public void SetColor(int colorNumber){
		if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == (int)gameModes.RunTeam)) {
			palette = ColourPalette.shuffle;
		}
		// Only 0 to 3 are used directly; 5 or -1, for example, fall through to the random
		// SetColor().
		if (colorNumber < 4 && colorNumber >= 0){
			if(!gameManager) {
				gameManager = GameManager.instance;
			}

			backNumber = colorNumber;
			backColor = gameManager.getColor (colorNumber, palette);
			if (GetComponent<Renderer> ()) {
				GetComponent<Renderer> ().material.color = backColor;
			}
			if (followsCamera) {
				transform.parent = Camera.main.transform;
			}
			foreach(Transform childTransform in transform) {
				if(childTransform.GetComponent<Renderer>() != null) {
					childTransform.GetComponent<Renderer>().material.color = backColor;
				}
			}
		}
		else{
			SetColor();
		}
	}

	///////////////////////////////
	//Private Methods //
	///////////////////////////////

	void InitAnimation() {
		if(myAnimator == null) {
			myAnimator = GetComponent<Animator>();
		}
		if(myAnimator != null) {
			// Transitions 1 to 4 start the plane 55 units left, right, below or above the camera
			// at z 21 and sweep it in; 5 and 6 start centred and grow or shrink; 0 turns the
			// Animator off; other values do nothing.
			if(transition == 0) {
				myAnimator.enabled = false;
			}else if(transition == 1) {
				transform.position = new Vector3(Camera.main.transform.position.x - 55f, Camera.main.transform.position.y, 21);
				myAnimator.SetTrigger("SweepRight");
			}else if(transition == 2) {
				transform.position = new Vector3(Camera.main.transform.position.x + 55f, Camera.main.transform.position.y, 21);
				myAnimator.SetTrigger("SweepLeft");
			}else if(transition == 3) {
				transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y - 55f, 21);
				myAnimator.SetTrigger("SweepUp");
			}else if(transition == 4) {
				transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 55f, 21);
				myAnimator.SetTrigger("SweepDown");
			}else if(transition == 5) {
				transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 21);
				myAnimator.SetTrigger("Grow");
			}else if(transition == 6) {
				transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 21);
				myAnimator.SetTrigger("Shrink");
			}else if(transition == -1) {
				// Random.Range with int arguments excludes the maximum, so -1 becomes a sweep from
				// 1 to 4 before recursing.
				transition = Random.Range(1, 5);
				InitAnimation();
			}
		}
	}
}
