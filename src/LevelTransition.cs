/*
 * Runs one scene change as an overlay that persists across scene loads. Awake keeps a single
 * instance, pauses input and keeps the parent alive across loads. Start settles the destination
 * with CheckNext, and an online master sends it to the other clients with a shared sync time.
 * Update sets the caption, tint and character once from playerNumber, then calls Animate. Animate
 * is a state machine that slides in, frees memory, loads the Loading scene, loads the destination,
 * slides out and destroys itself. TimeSlow runs as a coroutine inside the first stage and returns
 * control through substate.
 */
using System;
using UnityEngine;
using System.Collections;

public class LevelTransition : MonoBehaviour {

	public static LevelTransition instance;

	/// <summary>
	/// Selects what Update shows: 0 to 8 is a player slot and other values pick fixed captions;
	/// while it stays -1 no caption is set.
	/// </summary>
	public int playerNumber = -1;
	public string forceLevel = "";
	public int nextLevel = -1;

	public TextMesh transitionText;
	public LocalizedText transitionLocalization, colourmasterLocalization;

	public GameObject hueObject, valObject;

	public SpriteRenderer GMP1, GMP2;
	public string[] GMP1SpriteStrings;
	public string[] GMP2SpriteStrings;

	public GameObject skull;
	public GameObject colourmaster;
    public GameObject runteam;
	public bool remoteCall = false;
	/// <summary>
	/// Photon time at which clients activate the new scene; 0 means no sync, and Animate sets it to
	/// 0 when there is no NetworkManager.
	/// </summary>
	public double syncTime;

	public float minTransitionTime = 2;

	bool textIsSet = false;

	/// <summary>
	/// Animate's stage: 0 slide-in and cleanup, 1 loading, 2 slide-out, 3 destroy; substate orders
	/// the steps inside stage 0.
	/// </summary>
	int state = 0;
	float transitionTime = 0;
	float targetTime = 0.25f;

	AsyncOperation levelAsync;
	int substate = 0;
	int garbageCollectorCounter = 0;

	GameManager gameManager;
	ChallengeManager challengeManager;
	bool challengeInitialized = false;
	bool challengeWin = false;

	float prevAsyncProgress;

	bool spriteInitialized = false;
	float loadTime;

	void Awake () {
		//Check if instance already exists
		if (instance != null && instance != this)
		{
			Destroy(this.transform.root.gameObject);
		}
		else
		//if not, set instance to this
		{
			instance = this;

			InputParser.pause = true;

			spriteInitialized = false;

			if (!gameManager)
			{
				gameManager = GameManager.instance;
			}

			// The parent is kept across scene loads so the overlay covers both the Loading scene
			// and the destination.
			DontDestroyOnLoad(transform.parent.gameObject);
		}
	}

	void Start ()
	{
		Time.timeScale = 1;

		// The destination must be settled here, before the master sends nextLevel and forceLevel
		// to the other clients.
		CheckNext();
		StatTracker.ModStat("numCompleteAll", 1);

		if (NetworkManager.instance != null)
		{
			if (PhotonNetwork.isMasterClient)
			{
				// Seven seconds ahead gives all clients one moment to activate the scene in stage
				// 1; stage 2 then waits two more seconds before sliding out.
				syncTime = PhotonNetwork.time + 7;
				gameManager.photonView.RPC ("CreateTransition", PhotonTargets.Others, 
				                            playerNumber, nextLevel, forceLevel, true, syncTime);
			}
			else if (remoteCall == false)
			{
				// A non-master client only shows a transition that the master requested through
				// the RPC; a locally triggered one is discarded before it runs.
				Destroy (transform.root.gameObject);
				enabled = false;
				return;
			}
			else
			{
				gameManager.GetNextLevel ();
			}


		}

		if (NetworkManager.instance != null && Application.loadedLevel == 3)
		{
			NetworkManager.instance.SendPlayerRecord();
		}
		
		myRenderer = GetComponent<Renderer>();
	}

	Renderer myRenderer;

	void Update () {

		if (textIsSet == false && playerNumber != -1 && playerNumber != -7)
		{
			CostumesManager cm = GameManager.instance.GetComponent<CostumesManager>();
			Costume tempCos = null;
			
			textIsSet = true;
			transitionText.color = Color.white;
			myRenderer.material.color = Color.black;

			if (playerNumber >= 0 && playerNumber <= 8)
			{

				{
					myRenderer.material.color = cm.GetColor(playerNumber) * 0.7f;
				}
				tempCos = cm.GetCostume(playerNumber);
				
				// The cheer uses the costume's own name for a character costume, else the colour
				// name plus "val" or "hue" according to femaleSkeleton.
				if (tempCos.character == true)
				{
					LocalizationDictionary.insertNameHere = tempCos.name;
				}
				else if (tempCos.femaleSkeleton == true)
				{
					LocalizationDictionary.insertNameHere = cm.GetColorName(playerNumber)+" val";
				}
				else
				{
					LocalizationDictionary.insertNameHere = cm.GetColorName(playerNumber)+" hue";
				}

				transitionLocalization.Write(LocalizationDictionary.PrepareCheer(), true, Language.none);
			}
			else if (playerNumber == -3)
			{
				int gameMode = gameManager.gameMode;
				// spaceAdventure overrides the mode with index 6, so both sprite-path arrays need
				// at least seven entries.
				if (gameManager.spaceAdventure == true)
				{
					gameMode = 6;
				}
				GMP1.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP1SpriteStrings[gameMode]), typeof(Sprite));
				GMP2.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP2SpriteStrings[gameMode]), typeof(Sprite));
				
				myRenderer.material.color = new Color(0.97f, 0.9f, 0.81f, 1);

			}
			else if (playerNumber == -5)
			{
				transitionLocalization.Write (LocalizationDictionary.PrepareJeer(), true, Language.none);
				skull.GetComponent<SpriteRenderer>().enabled = true;
				skull.GetComponent<Animator>().enabled = true;
			}
			else if (playerNumber == -6)
			{
				transitionLocalization.Write (LocalizationDictionary.PrepareJeer(), true, Language.none);
			}
			else if (playerNumber == -8)
			{
				transitionLocalization.Write ("get ready to runbow!", false, Language.none);
			}
			else if (playerNumber == -9)
			{
				transitionLocalization.Write ("runbow ran!", false, Language.none);
			}
			else if (playerNumber == -10)
			{
				transitionLocalization.Write ("", false, Language.none);
				colourmasterLocalization.Write ("colourmaster wins!", false, Language.none);
				 colourmaster.GetComponent<Renderer>().enabled = true;
			}
            else if (playerNumber == -11)
			{
				transitionLocalization.Write ("", false, Language.none);
				colourmasterLocalization.Write ("run team wins!", false, Language.none);
                runteam.GetComponent<Renderer>().enabled = true;
			}
            else
			{
				transitionLocalization.Write ("oops!", false, Language.none);
			}

		}

		else if (playerNumber == -7 && textIsSet == false)
		{
			myRenderer.material.color = Color.black;
			transitionLocalization.Write ("", false, Language.none);
			textIsSet = true;
		}

		// Runs once after the caption is set: both skeletons are hidden, then for a player slot
		// only the one matching the costume's femaleSkeleton flag is initialised and shown.
		if (textIsSet == true && spriteInitialized == false)
		{
			
			hueObject.GetComponent<Renderer>().enabled = false;
			hueObject.GetComponent<SkeletonAnimation>().enabled = false;
			valObject.GetComponent<Renderer>().enabled = false;
			valObject.GetComponent<SkeletonAnimation>().enabled = false;
			
			if (playerNumber > -1 && playerNumber < 9)
			{
				GameObject systemToUse = hueObject;
				if (GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerNumber).femaleSkeleton == true)
				{
					systemToUse = valObject;
				}
				
				systemToUse.GetComponent<AnimationSetter>().InitializeFromOutside(playerNumber, systemToUse.GetComponent<SkeletonAnimation>());
				
				systemToUse.GetComponent<Renderer>().enabled = true;
				systemToUse.GetComponent<SkeletonAnimation>().enabled = true;
			}

			spriteInitialized = true;
		}
		
		Animate();
	}
	
	IEnumerator TimeSlow ()
	{
		TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
		if (timeOverride)
		{
			timeOverride.blocked = true;
		}
		
		PowerupsController powerupsController = FindObjectOfType<PowerupsController>();
		if (powerupsController)
		{
			powerupsController.NoMoreTimeScale ();
		}
		
		Time.timeScale = 1;
		
		// A challenge win, or a running game that still has a MovementController, gets a
		// slow-motion beat: WaitForSeconds counts scaled time, so 0.1 s at scale 0.1 lasts about
		// one real second.
		if (challengeWin || (gameManager.IsAGameRunning () && FindObjectOfType<MovementController>()))
		{
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds (0.1f);
		}
		else
		{
			yield return new WaitForSeconds (0);
		}
		
		Time.timeScale = 1;
		
		substate = 2;
	}

	void CheckNext ()
	{
		// The challenge branch needs a ChallengeManager and no connection attempt;
		// challengeInitialized keeps it to one pass.
		challengeManager = ChallengeManager.instance;
		if (ChallengeManager.instance != null && NetworkManager.tryingToConnect == false)
		{
			challengeManager.ReleaseFromParent ();
			
			if (challengeManager != null && challengeInitialized == false)
			{
				
				if (forceLevel == "")
				{
					forceLevel = challengeManager.targetScene;
				}
				
				if (challengeManager.GetState () != 0)
				{
					// A running challenge is settled by slot code: -5 zeroes the timer and sets
					// state 0, -7 heading for the target scene sets state 3 and returns to the
					// challenge menu, and anything else sets state 3 and challengeWin.
					if (playerNumber == -5)
					{
						challengeManager.timer = 0;
						challengeManager.SetState(0);
					}
					else if (playerNumber == -7 && forceLevel == challengeManager.targetScene)
					{
						challengeManager.timer = -1;
						challengeManager.SetState(3);
						forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
					}
					else
					{
						challengeManager.SetState(3);
						
						if (Application.loadedLevelName.ToLower () == challengeManager.targetScene.ToLower ())
						{
							ChallengeMenu.mainPlayer = playerNumber;
						}
						
						challengeWin = true;
						
						// A win does not reload the target scene but goes to the space or regular
						// challenge menu.
						if (forceLevel == challengeManager.targetScene)
						{
							forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
						}
					}
				}
				
				challengeInitialized = true;
			}
		}
		else if (nextLevel == -1 && forceLevel == "")
		{
			{
				// Outside challenges, with no explicit nextLevel or forceLevel, GameManager
				// supplies the next build index, or 0 when it is missing.
				GameManager gm = GameManager.instance;
				if (gm == null)
				{
					nextLevel = 0;
				}
				else
				{
					nextLevel = gm.GetNextLevel();
				}
			}
		}
	}

	void Animate ()
	{
		loadTime += Time.deltaTime;

		if (state == 0) //death state
		{
			if (substate == 0)
			{
				Time.timeScale = 1;
				StartCoroutine(TimeSlow());
				substate = 1;
			}

			if (substate == 2)
			{
				Time.timeScale = 1;
				transitionTime += Time.deltaTime;
				// x slides from -64 to 0 over targetTime; 0.125 s into a 0.25 s slide it is at
				// -32.
				transform.localPosition = new Vector3(Mathf.Lerp (-64, 0, transitionTime/targetTime), 0, 5);
			}

			if (transitionTime >= targetTime)
			{
				if (substate < 3) //ensure that level loading does not bogged down by bowhemoth async load
				{
					if (BowhemothManager.bowhemothManager != null)
					{
						// An unsafe Bowhemoth async load is aborted, and this check repeats each
						// frame until it reports safe.
						if (!BowhemothManager.bowhemothManager.GetAsyncSafe ())
						{
							BowhemothManager.bowhemothManager.Abort ();
						}
						else
						{
							substate = 3;
						}
					}
					else
					{
						substate = 3;
					}
					GC.Collect ();
					garbageCollectorCounter = 1;
				}
				else if (substate == 3) //force a clean up of all remaining memory of folder
				{			
					GC.Collect ();
					garbageCollectorCounter = garbageCollectorCounter + 1;
					
					// The counter goes 2 to 6 on the following frames, so five more collections
					// run before moving on.
					if (garbageCollectorCounter > 5)
					{
						substate = 4;
					}
				}
				else if (substate == 4) 
				{
					gameManager.PrintStats ();

					if (challengeManager != null)
					{
						challengeManager.SaveManager();
					}
					
					Application.LoadLevel("Loading");
					substate = 5;
					CheckResets ();

					if (NetworkManager.instance != null && PhotonNetwork.isMasterClient)
					{
						gameManager.SetRandomSeed ();
					}
				}
				else if (substate == 5)
				{
					state ++;
					transitionTime = 0;
					targetTime = minTransitionTime;
				}
			}
		}
		else if (state == 1) //async level loading load state
		{
			// With a Pro licence the destination loads in the background once, held from
			// activating until goNext.
			if (Application.HasProLicense () && levelAsync == null)
			{
				if (forceLevel == "")
				{
					levelAsync = Application.LoadLevelAsync (nextLevel);
				}
				else
				{
					levelAsync = Application.LoadLevelAsync (forceLevel);
				}
				
				levelAsync.allowSceneActivation = false;
			}

			transitionTime += Time.deltaTime;

			bool goNext = false;
			
			if (!Application.HasProLicense ())
			{
				if (transitionTime >= targetTime) 
				{
					goNext = true;
				}
			}
			else if (syncTime == 0)
			{
				// The scene may activate once ready (progress 0.9 while activation is held) or
				// after 20 s, but not before targetTime; a load ready at 0.5 s with the default 2
				// s minimum activates at 2 s.
				if (levelAsync.progress >= 0.9f || transitionTime > 20 || levelAsync.isDone)
				{
					if (transitionTime >= targetTime) 
					{
						goNext = true;
					}
				}
				prevAsyncProgress = levelAsync.progress;
			}
			else
			{
				// Online, clients activate together at syncTime; without a NetworkManager the
				// offline rule applies from the next frame.
				if (NetworkManager.instance == null)
				{
					syncTime = 0;
				}
				
				if (PhotonNetwork.time >= syncTime)
				{
					goNext = true;
					Debug.Log ("We synced at " + PhotonNetwork.time);
				}
			}
			
			if (goNext)
			{
				if (!Application.HasProLicense ())
				{
					if (forceLevel == "")
					{
						Application.LoadLevel(nextLevel);
					}
					else
					{
						Application.LoadLevel(forceLevel);
					}
				}
				else if (levelAsync != null)
				{
					levelAsync.allowSceneActivation = true;
				}

				state ++;

				// Stats are always saved; general save data is saved only outside challenges,
				// which saved through SaveManager in stage 0.
				StatTracker.SaveStats(false);
				
				if (ChallengeManager.instance == null)
				{
					SaveManager.SaveData (false);
				}

				if (NetworkManager.instance == null)
				{
					transitionTime = 0;
				}
				else
				{
					transitionTime = -0.5f;
				}

				targetTime = 0.25f;
			}
			
		}
		else if (state == 2) //level load completion state
		{
			if (NetworkManager.instance == null)
			{
				syncTime = 0;
			}
			
			// Online, sliding waits until two seconds past syncTime; the clamp holds x at 0 while
			// transitionTime is still negative.
			if (syncTime == 0 || PhotonNetwork.time >= syncTime+2)
			{
			
				transitionTime += Time.deltaTime;
			
				transform.localPosition = new Vector3(Mathf.Lerp (0, 64, Mathf.Clamp01 (transitionTime/targetTime)), 0, 5);

				if (transitionTime >= targetTime)
				{
					state ++;
				}
			}
		}
		else if (state == 3) //cleanup
		{
			InputParser.pause = false;
			Destroy(this.transform.root.gameObject);
		}
	}

	void CheckResets ()
	{
		GravityOverride gravityOverride = FindObjectOfType<GravityOverride>();
		if (gravityOverride != null)
		{
			Physics.gravity = gravityOverride.baseGravity;
		}
	}
}
