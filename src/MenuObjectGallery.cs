/*
 * Shows one gallery entry picked by the menu item that selected it: a scaled art sprite, an
 * animatic prefab with the music muted, or a dressed character skeleton. NewElement clears every
 * display, then picks a branch from the part of galleryItem before the first '_'. The direction
 * overrides have two jobs. For a character they edit gender, palette colour or animation,
 * depending on charState. Otherwise they step to the nearest unlocked neighbour of myCaller and
 * call NewElement again. myCaller, galleryItemName, charState, skelColor, isFemale and costumeCode
 * carry the state between these calls.
 */
using UnityEngine;
using Spine.Unity;

public class MenuObjectGallery : MenuObject {

	public SpriteRenderer mySprite;
	public SpriteRenderer spriteBackground;
	public MeshRenderer myVideo;
	public GameObject descriptionText;

	/// <summary>
	/// Skeleton pair: myHue is shown for male costumes and myVal for female ones, chosen everywhere
	/// by isFemale ? myVal : myHue.
	/// </summary>
	public GameObject myHue;
	public GameObject myVal; // character sprite animation maniplations

	public LocalizedText characterName;			//name of the character
	public LocalizedText[] gameName;			//name of the game this character comes from

	/// <summary>
	/// Index 0 is tinted with the current palette colour in ChangeColor; both are switched on only
	/// for CHAR items.
	/// </summary>
	public SpriteRenderer[] characterBackgrounds;	//coloring of the character sprite
	/// <summary>
	/// Exactly one of the three is enabled, the one whose index equals charState.
	/// </summary>
	public SpriteRenderer[] characterStates;		//manual(c), costume, sprite (below)
	public SpriteRenderer[] zoomArrows;

	/// <summary>
	/// Disabled when the costume is a guest character costume, so those controls cannot be used for
	/// it.
	/// </summary>
	public Collider[] notForGuests;			//no dressup for guest mode
	private CostumesManager costumesManager;

	/// <summary>
	/// Supplies galleryItem, gallerySize, galleryZoom, the description, game names and the
	/// neighbour links used for navigation.
	/// </summary>
	private MenuObject myCaller = null;		//object that called this object, for moveup/right/down/left
	private bool zoomedIn = false;
	private GameObject animatic;
	private float preVideoMusicVolume;
	/// <summary>
	/// Music volume saved before an animatic mutes it; restored whenever the animatic is destroyed.
	/// </summary>
	private float preAnimaticVol = 1f;

	/// <summary>
	/// Palette index kept in 0..8 by the wraparound in Left and Right, so a palette needs at least
	/// nine colours.
	/// </summary>
	private int skelColor = 0;				//for the character element to manipulate the sprite of Hue/Val
	/// <summary>
	/// Left and Right only ever set 0, 1 or 21.
	/// </summary>
	private int skelAnimation = 0; 			//for the character element to manipulate the sprite of Hue/Val
	private bool isFemale = false; 			//for the character element to manipulate the sprite of Hue/Val
	private string costumeCode = ""; 		//the code of the costume in question
	private bool showingACharacter = false; //if the object is showing a character elements (characterBackgrounds)
	/// <summary>
	/// 0 toggles gender, 1 steps the colour, 2 steps the animation, as handled in Left and Right.
	/// </summary>
	private int charState = 0;				//used to keep track of what the player is manipulating (Clon Manual/Costume/Sprite)
	private string[] galleryItemName;		//the object name with the _'s trimmed out 

	protected override void OnSelect (MenuObject caller) {
		NewElement (caller);
	}

	/// <summary>
	/// Called on selection and again by each navigation step, so it must first undo every display
	/// the previous entry may have switched on.
	/// </summary>
	private void NewElement (MenuObject caller){

		characterName.Erase();
		for (int i = 0; i < 3; i++) {
			gameName[i].Erase();
		}
		showingACharacter = false;
		zoomedIn = false;
		mySprite.enabled = false;
		myVideo.enabled = false;
		spriteBackground.enabled = false;
		characterBackgrounds [0].enabled = false;
		characterBackgrounds [1].enabled = false;
		characterStates [0].enabled = false;
		characterStates [1].enabled = false;
		characterStates [2].enabled = false;
		myHue.GetComponent<SkeletonAnimation> ().enabled = false;
		myVal.GetComponent<SkeletonAnimation> ().enabled = false;
		myHue.GetComponent<MeshRenderer> ().enabled = false;
		myVal.GetComponent<MeshRenderer> ().enabled = false;

		myCaller = caller;

		// A description must be longer than one character to be written and shown.
		if (myCaller.galleryDescription.Length > 1) {
			descriptionText.GetComponent<LocalizedText>().Write(myCaller.galleryDescription);
			descriptionText.GetComponent<Renderer> ().enabled = true;
		} else {
			descriptionText.GetComponent<Renderer> ().enabled = false;
		}

		// For example "ART_x" splits into {"ART", "x"}; the second part names the resource or
		// costume used by each branch.
		galleryItemName = caller.galleryItem.Split('_');

		switch (galleryItemName[0]) {

		case "ART":

			zoomedIn = false;
			// Sets uniform scale from gallerySize and resets position, undoing any earlier zoom or
			// pan.
			mySprite.transform.localScale = new Vector3 (myCaller.gallerySize, myCaller.gallerySize, 1);
			mySprite.transform.localPosition = new Vector3 (0,0,-6);
			mySprite.enabled = true;
			mySprite.sprite = Resources.Load<Sprite> ("Gallery/" + galleryItemName[1]);
			spriteBackground.enabled = true;
			break;

		case "VID":


			break;

		case "ANIM":

			// The prefab is spawned at y = -100 and kept in animatic so every exit path can
			// destroy it.
			animatic = Instantiate (Resources.Load<GameObject>("Gallery/Animatics/"+galleryItemName[1]), new Vector3(0, -100, -6.5f), Quaternion.identity);
			// The volume must be saved before muting; otherwise the restore in OnDeselect, the
			// navigation code or AnimaticEnd would bring back 0.
			preAnimaticVol = MusicManager.GetVolume();
			MusicManager.SetVolume(0);

			// galleryTime is set per animatic name; a name not listed here keeps whatever value
			// galleryTime already had.
			switch (galleryItemName[1]) {

			case "AdventureStart":

				galleryTime = 40; //Just a few extra seconds tacked on for safety. It will be destroyed when it finishes.

				break;

			case "AdventureEnd":

				galleryTime = 58;

				break;

			case "BowhemothStart":

				galleryTime = 13;

				break;

			case "BowhemothEnd":

				galleryTime = 4.25f;

				break;

			case "SpaceStartAnim":

				galleryTime = 90;

				break;

			case "SpaceEndAnim":

				galleryTime = 90;

				break;

			}

			break;


		case "CHAR":

			showingACharacter = true;

			costumeCode = galleryItemName[1];
			Costume tempCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode);

			// Guest character costumes start on state 2 (animation); all others start on state 0.
			charState = (tempCostume.character ? 2 : 0); //Defualts to manual if not a guest clon costume

			isFemale = tempCostume.femaleSkeleton;

			SetName(tempCostume);

			// Only the skeleton matching the costume's gender is shown; the other stays hidden
			// from the reset above.
			MeshRenderer tempMesh = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>());
			tempMesh.enabled = true;
			SkeletonAnimation sA = tempMesh.GetComponent<SkeletonAnimation>();
			ChangeColor(tempCostume, sA);

			characterBackgrounds[0].enabled = true;
			characterBackgrounds[1].enabled = true;

			characterStates[0].enabled = charState == 0;
			characterStates[1].enabled = charState == 1;
			characterStates[2].enabled = charState == 2;

			for (int i = 0; i < notForGuests.Length; i++) {
				notForGuests[i].enabled = !tempCostume.character;
			}

			skelAnimation = 0; //Default to Idle

			// Both skeletons go back to animation 0, so whichever one ChangeGender reveals later
			// does not carry an old animation.
			myHue.GetComponent<AnimationSetter>().ChangeCurrentAnimation(skelAnimation);
			myVal.GetComponent<AnimationSetter>().ChangeCurrentAnimation(skelAnimation);

			AnimationSetter animSet = tempMesh.GetComponent<AnimationSetter>();
			// The order here is dress up, then the costume override, then idle, then ForceUpdate,
			// so the idle pose is redrawn with the new costume.
			animSet.DressUpAll(tempCostume);
			animSet.costumeOverride = costumeCode;
			animSet.ChangeCurrentAnimation(0); //Set idle
			animSet.ForceUpdate();

			break;
		}
	}

	protected override void OnDeselect () {
		mySprite.enabled = false;
		if (myVideo.GetComponent<AudioSource> ().isPlaying)
			myVideo.GetComponent<AudioSource> ().Stop ();
		if (preVideoMusicVolume > 0) {
			MusicManager.SetVolume (preVideoMusicVolume);
			preVideoMusicVolume = 0;
		}
		// Unity's overloaded bool check is false once the animatic has been destroyed, so the
		// volume is restored only once.
		if (animatic) {
			MusicManager.SetVolume (preAnimaticVol);
			Destroy (animatic);
		}
		myVideo.enabled = false;
		myHue.GetComponent<SkeletonAnimation> ().enabled = false;
		myVal.GetComponent<SkeletonAnimation> ().enabled = false;
		myHue.GetComponent<MeshRenderer> ().enabled = false;
		myVal.GetComponent<MeshRenderer> ().enabled = false;

		characterName.Erase();
		for (int i = 0; i < 3; i++) {
			gameName[i].Erase();
		}
		// NewElement does not reset skelColor, so moving between characters keeps the palette
		// index until the entry is deselected.
		skelColor = 0;
	}

	protected override void Left(){

		if (showingACharacter) {

			// Only one branch runs per press: 0 toggles gender, 1 steps the colour back, 2 steps
			// the animation back.
			if (charState == 0) {
				ChangeGender();
			}
			if (charState == 1) {

				skelColor--;
				if (skelColor == -1)
				{
					// Wraps 0 back to 8, the top of the nine-entry range.
					skelColor = 8;
				}

				MeshRenderer tempMesh = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>());
				// Fetches the costume for the current gender, so the palette matches the shown
				// skeleton.
				Costume tempCostume = GameObject.Find ("_GameManager").GetComponent<CostumesManager> ().GetCostume (costumeCode, isFemale);
				SkeletonAnimation sA = tempMesh.GetComponent<SkeletonAnimation> ();
				ChangeColor (tempCostume, sA);

			}
			if (charState == 2) {

				// The backward cycle is 0 -> 21 -> 1 -> 0; Right runs it the other way. Any other
				// value is left unchanged.
				if (skelAnimation == 0)
				{
					skelAnimation = 21;
				}
				else if (skelAnimation == 1)
				{
					skelAnimation = 0;
				}
				else if (skelAnimation == 21)
				{
					skelAnimation = 1;
				}

				AnimationSetter animSet = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>()).GetComponent<AnimationSetter>();
				animSet.costumeOverride = costumeCode;
				animSet.ChangeCurrentAnimation(skelAnimation);
			}

		} else if (!zoomedIn) {

			//Find the closest unlocked item to the i'th degree
			bool unlockedFound = false;
			bool givingUp = false;
			// The search follows left links from myCaller, skipping locked entries. It stops at a
			// missing link, or after 21 locked entries (count reaches 21 > 20), and then nothing
			// moves.
			int count = 0;
			GameObject tempObject = myCaller.left;
			while (!unlockedFound && !givingUp) {
				if (tempObject) {
					if (UnlockTracker.GetUnlocked(tempObject.GetComponent<MenuObject>().galleryItem)) {
						unlockedFound = true;
					} else {
						tempObject = tempObject.GetComponent<MenuObject>().left;
						count++;
						if (count > 20) {
							givingUp = true;
						}
					}
				} else {
					givingUp = true;
				}
			}
			//Move there if it was found
			if (unlockedFound){
				// NewElement does not touch a running animatic and would overwrite the reference,
				// so it is destroyed and the volume restored first.
				if (animatic) {
					MusicManager.SetVolume (preAnimaticVol);
					Destroy (animatic);
				}
				// This object stays selected and only myCaller changes, so later navigation starts
				// from the new entry.
				NewElement (tempObject.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Right(){

		if (showingACharacter) {

			if (charState == 0) {
				ChangeGender();
			}
			if (charState == 1) {
				
				skelColor++;
				// Wraps 8 forward to 0.
				if (skelColor == 9)
				{
					skelColor = 0;
				}

				MeshRenderer tempMesh = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>());
				Costume tempCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
				SkeletonAnimation sA = tempMesh.GetComponent<SkeletonAnimation> ();
				ChangeColor(tempCostume, sA);
				SetName(tempCostume);
			}
			if (charState == 2) {
				
				// The forward cycle is 0 -> 1 -> 21 -> 0.
				if (skelAnimation == 21)
				{
					skelAnimation = 0;
				}
				else if (skelAnimation == 1)
				{
					skelAnimation = 21;
				}
				else if (skelAnimation == 0)
				{
					skelAnimation = 1;
				}

				
				AnimationSetter animSet = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>()).GetComponent<AnimationSetter>();
				animSet.costumeOverride = costumeCode;
				animSet.ChangeCurrentAnimation(skelAnimation);
			}

		} else if (!zoomedIn) {
			
			//Find the closest unlocked item to the i'th degree
			bool unlockedFound = false;
			bool givingUp = false;
			int count = 0;
			// Same bounded search as Left, following right links.
			GameObject tempObject = myCaller.right;
			while (!unlockedFound && !givingUp) {
				if (tempObject) {
					if (UnlockTracker.GetUnlocked(tempObject.GetComponent<MenuObject>().galleryItem)) {
						unlockedFound = true;
					} else {
						tempObject = tempObject.GetComponent<MenuObject>().right;
						count++;
						if (count > 20) {
							givingUp = true;
						}
					}
				} else {
					givingUp = true;
				}
			}
			//Move there if it was found
			if (unlockedFound){
				if (animatic) {
					MusicManager.SetVolume (preAnimaticVol);
					Destroy (animatic);
				}
				NewElement (tempObject.GetComponent<MenuObject>());
			}
		}
	}
	
	protected override void Up(){

		if (showingACharacter) {

			// charState moves toward 0, but guest character costumes are held where they are,
			// which keeps them on the animation state.
			if (charState != 0) {
				if (!GameObject.Find ("_GameManager").GetComponent<CostumesManager> ().GetCostume (costumeCode).character) {
					charState--;
					
					characterStates [0].enabled = charState == 0;
					characterStates [1].enabled = charState == 1;
					characterStates [2].enabled = charState == 2;
				}
			}

		} else if (!zoomedIn) {
			
			//Find the closest unlocked item to the i'th degree
			bool unlockedFound = false;
			bool givingUp = false;
			int count = 0;
			// Same bounded search, following up links.
			GameObject tempObject = myCaller.up;
			while (!unlockedFound && !givingUp) {
				if (tempObject) {
					if (UnlockTracker.GetUnlocked(tempObject.GetComponent<MenuObject>().galleryItem)) {
						unlockedFound = true;
					} else {
						tempObject = tempObject.GetComponent<MenuObject>().up;
						count++;
						if (count > 20) {
							givingUp = true;
						}
					}
				} else {
					givingUp = true;
				}
			}
			//Move there if it was found
			if (unlockedFound){
				if (animatic) {
					MusicManager.SetVolume (preAnimaticVol);
					Destroy (animatic);
				}
				NewElement (tempObject.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Down(){

		if (showingACharacter) {

			// charState moves toward 2; this path has no guest check, since 2 is allowed for every
			// costume.
			if (charState != 2) {
				charState++;
				
				characterStates [0].enabled = charState == 0;
				characterStates [1].enabled = charState == 1;
				characterStates [2].enabled = charState == 2;
			}

		} else if (!zoomedIn) {
			
			//Find the closest unlocked item to the i'th degree
			bool unlockedFound = false;
			bool givingUp = false;
			int count = 0;
			// Same bounded search, following down links.
			GameObject tempObject = myCaller.down;
			while (!unlockedFound && !givingUp) {
				if (tempObject) {
					if (UnlockTracker.GetUnlocked(tempObject.GetComponent<MenuObject>().galleryItem)) {
						unlockedFound = true;
					} else {
						tempObject = tempObject.GetComponent<MenuObject>().down;
						count++;
						if (count > 20) {
							givingUp = true;
						}
					}
				} else {
					givingUp = true;
				}
			}
			//Move there if it was found
			if (unlockedFound){
				if (animatic) {
					MusicManager.SetVolume (preAnimaticVol);
					Destroy (animatic);
				}
				NewElement (tempObject.GetComponent<MenuObject>());
			}
		}
	}

	protected override void Next(){

		//Zoom in or out on a work of art
		if (!zoomedIn && mySprite.enabled && myCaller.galleryZoom > 0) {
			// Zoom works only on art with galleryZoom > 0. Example: gallerySize 1 and galleryZoom
			// 1.5 give a scale of 1 × 1.5 × 2 = 3.
			mySprite.transform.localScale *= myCaller.galleryZoom * 2;
			zoomedIn = true;
			if (zoomArrows != null){
				foreach (SpriteRenderer thisArrow in zoomArrows){
					thisArrow.enabled = true;
				}
			}
		} else if (zoomedIn) {
			zoomedIn = false;
			// Zooming out restores the NewElement scale and position, dropping any panning.
			mySprite.transform.localScale = new Vector3 (myCaller.gallerySize, myCaller.gallerySize, 1);
			mySprite.transform.localPosition = new Vector3 (0,0,-6);
			if (zoomArrows != null){
				foreach (SpriteRenderer thisArrow in zoomArrows){
					thisArrow.enabled = false;
				}
			}
		}

	}

	protected override void Back(){
		// Returns to the menu item that selected this gallery; the arrows are hidden afterwards
		// because Jump does not hide them.
		Jump (myCaller.gameObject, directions.back);
		if (zoomArrows != null){
			foreach (SpriteRenderer thisArrow in zoomArrows){
				thisArrow.enabled = false;
			}
		}
	}

	protected override void LeftHold(){
		// Pans by 0.2 per call while x < 15.95, so x can end one step past the limit (15.9 ->
		// 16.1). A left press moves the image right.
		if (zoomedIn && mySprite.transform.localPosition.x < /*maxZoomX*/ 15.95f) {
			mySprite.transform.localPosition += new Vector3 (0.2f, 0, 0);
		}
	}

	protected override void RightHold(){
		if (zoomedIn && mySprite.transform.localPosition.x > -/*maxZoomX*/ 15.95f) {
			mySprite.transform.localPosition += new Vector3 (-0.2f, 0, 0);
		}
	}

	protected override void UpHold(){
		// Up pans the image downward until y drops to about -25.95.
		if (zoomedIn && mySprite.transform.localPosition.y > -/*maxZoomY*/ 25.95f) {
			mySprite.transform.localPosition += new Vector3 (0, -0.2f, 0);
		}
	}

	protected override void DownHold(){
		if (zoomedIn && mySprite.transform.localPosition.y < /*maxZoomY*/ 25.95f) {
			mySprite.transform.localPosition += new Vector3 (0, 0.2f, 0);
		}
	}

	protected override void AnimaticEnd(){
		// Does nothing unless an animatic exists, so it does not leave the gallery twice.
		if (animatic) {
			MusicManager.SetVolume (preAnimaticVol);
			Destroy (animatic);
			Back ();
		}
	}

	private void ChangeColor(Costume tempCostume, SkeletonAnimation tempAnimation){
		tempAnimation.enabled = true;
		// skelColor must be a valid palette index here; the same colour tints the background and
		// all name texts.
		Color newColor = tempCostume.palette[skelColor];
		// The "CLON" costume keeps its skeleton untinted white, but the background and texts still
		// take the palette colour.
		if (tempCostume.code != "CLON") {
			tempAnimation.skeleton.R = newColor.r;
			tempAnimation.skeleton.G = newColor.g;
			tempAnimation.skeleton.B = newColor.b;
			tempAnimation.skeleton.A = newColor.a;
		} else {
			tempAnimation.skeleton.R = 1;
			tempAnimation.skeleton.G = 1;
			tempAnimation.skeleton.B = 1;
			tempAnimation.skeleton.A = 1;
		}

		characterBackgrounds [0].color = newColor;
		characterName.GetComponent<TextMesh>().color = newColor;
		for (int i = 0; i < 3; i++) {
			gameName[i].GetComponent<TextMesh>().color = newColor;
		}

		SetName (tempCostume);
	}

	private void ChangeGender(){
		isFemale = (!isFemale);
		// Fetches the costume for the new gender after the flip, so colour and dress-up match the
		// skeleton about to be shown.
		Costume tempCostume = GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(costumeCode, isFemale);
		myHue.GetComponent<SkeletonAnimation>().enabled = false;
		myVal.GetComponent<SkeletonAnimation>().enabled = false;
		myHue.GetComponent<MeshRenderer> ().enabled = false;
		myVal.GetComponent<MeshRenderer> ().enabled = false;

		MeshRenderer tempMesh = (isFemale ? myVal.GetComponent<MeshRenderer>() : myHue.GetComponent<MeshRenderer>());
		tempMesh.enabled = true;
		SkeletonAnimation sA = tempMesh.GetComponent<SkeletonAnimation>();
		ChangeColor(tempCostume, sA);

		AnimationSetter animSet = tempMesh.GetComponent<AnimationSetter>();
		animSet.DressUpAll(tempCostume);
		animSet.costumeOverride = costumeCode;
		// Resets the animation to 0, but skelAnimation keeps its old value, so the next Left/Right
		// step continues from it.
		animSet.ChangeCurrentAnimation(0);
		animSet.ForceUpdate();
		SetName (tempCostume);
	}

	private void SetName(Costume tempCostume){
		// The CostumesManager is looked up lazily on first use and then cached.
		if (!costumesManager) {
			costumesManager = FindObjectOfType<CostumesManager>();
		}

		string writeText = "";
		if (tempCostume.character) {
			writeText = tempCostume.name;
		} else {
			// Non-character costumes are named by colour plus gender, for example the colour name
			// for skelColor 3 followed by " val".
			writeText = costumesManager.GetColorNameByNum(skelColor) + " " + (isFemale ? "val" : "hue");
		}
		characterName.Write(writeText);
		if (myCaller.galleryGameName.Length != 0){
			// Writes one game name per entry; gameName has to hold as many slots as
			// galleryGameName has entries.
			for (int i = 0; i < myCaller.galleryGameName.Length; i++){
				gameName[i].Write(myCaller.galleryGameName[i]);
			}
		}
	}

	/// <summary>
	/// Lets other objects set the editing state and optionally apply one Left or Right step;
	/// ignored unless a CHAR item is shown.
	/// </summary>
	public void SetCharState(int newCharState, directions newDirection){
		if (galleryItemName != null && galleryItemName[0] != null && galleryItemName[0] == "CHAR") {
			charState = newCharState;
			characterStates [0].enabled = charState == 0;
			characterStates [1].enabled = charState == 1;
			characterStates [2].enabled = charState == 2;
			if (newDirection == directions.left) {
				Left ();
			}
			if (newDirection == directions.right) {
				Right ();
			}
		}
	}

	public GameObject GetCaller(){
		return myCaller.gameObject;
	}
}
