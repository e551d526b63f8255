/*
 * Runs an on-screen debug menu driven by the players' controllers. Each frame Update reads the
 * jump buttons and run axes to move a highlighted index and act on whichever menu flag is set.
 * OnGUI rebuilds the option labels and numberOfOptions for that same flag and draws them as a
 * column of buttons. Update wraps the index using the numberOfOptions written by OnGUI. Closing
 * the menu restores the saved time scale and switches every player's debug input off.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour {
 
	/// <summary>
	/// Update acts on at most one of debugMenu, godMenu and powerupMenu per frame, checking them in
	/// that order.
	/// </summary>
	private bool debugMode;
	private bool debugMenu;
	private bool godMenu;
	private bool powerupMenu;
	private bool powerupSelect;
	/// <summary>
	/// Set when the EVERYONE entry (index 9) is chosen so the action applies to every player.
	/// </summary>
	private bool all;

	private string menuTitle;
	private string[] menuOptions;
	/// <summary>
	/// Written by OnGUI and read by Update to wrap the highlighted index.
	/// </summary>
	private int numberOfOptions;
	/// <summary>
	/// -1 means no player chosen; otherwise it holds the chosen entry's index.
	/// </summary>
	int selectedPlayer = -1;
	int selectedOption;
	/// <summary>
	/// waitABit and counter debounce the run axes so one push moves the highlight only one step.
	/// </summary>
	bool waitABit;
	float counter;
	float previousTimeScale = 1.0f;

	
	// Update is called once per frame
	void Update () {
		// After a step, further axis input is ignored until 0.3 seconds have passed.
		if (waitABit) {
			counter += Time.deltaTime;
			if (counter > 0.3f) {
				counter = 0f;
				waitABit = false;
			}
		}

		if (debugMode && debugMode) {
			// Start or Space closes every menu, restores the time scale and calls DebugOff on each
			// player.
			if (Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.Space)) {
				Time.timeScale = previousTimeScale;
				AllPlayers(false);
				debugMode = false;
				debugMenu = false;
				godMenu = false;
				powerupMenu = false;
				powerupSelect = false;
			}
			// Wraps at both ends; with 5 options, right from index 4 goes to 0 and left from 0
			// goes to 4.
			if (RightButton()) {
				selectedOption++;
				if (selectedOption >= numberOfOptions) selectedOption = 0;
			} else if (LeftButton()) {
				selectedOption--;
				if (selectedOption < 0) selectedOption = numberOfOptions - 1;
			}
			if (debugMenu) {
				if (JumpButton()) {
					// Indices match the labels OnGUI builds for the main debug menu.
					switch (selectedOption) {
					case 0:
						debugMenu = false;
						godMenu = true;
						selectedPlayer = -1;
						break;
					case 1:
						debugMenu = false;
						powerupMenu = true;
						break;
					case 2:
						// Toggles lockCamera, which OnGUI shows as autoscroll ON or OFF.
						GetComponent<LevelManager>().lockCamera = !GetComponent<LevelManager>().lockCamera;
						break;
					case 3:
						Object[] platforms = FindObjectsOfType(typeof(Platform));
						for(int i = 0; i < platforms.Length; i++) {
							((Platform) platforms[i]).ChangeColored(true);
						}
						break;
					case 4:
						GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
						for (int i = 0; i < players.Length; i++) {
							GameObject player = players[i];
							player.GetComponent<MovementController>().GodModeOff();
							player.GetComponent<MovementController>().Kill(player.transform.position);
						}
						break;
					}
					// Resets the highlight, because the next menu shows a different option list.
					selectedOption = 0;
				}
			} else if (godMenu) {
				if(JumpButton()) {
					if (selectedOption == 9) {
						all = true;
					} else {
						selectedPlayer = selectedOption;
					}
					GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
					for (int i = 0; i < players.Length; i++) {
						GameObject player = players[i];
						// The entry index is compared with playerNum, so P1 (index 0) matches
						// playerNum 0.
						if (player.GetComponent<MovementController>().playerNum == selectedPlayer || all) {
							player.GetComponent<MovementController>().GodModeOn();
						}
					}
					// Any choice leaves selectedPlayer at 0 or above or sets all, so the menu then
					// returns to the main debug menu.
					if (Input.GetKeyDown(KeyCode.Alpha0) || selectedPlayer > -1 || all) {
						godMenu = false;
						debugMenu = true;
						all = false;
					}
				}
			} else if (powerupMenu) {
				if (JumpButton()) {
					// Two jump presses are needed: the first picks the player, the second picks
					// the powerup.
					if(powerupSelect) {
						if (all) {
							all = false;
							GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
							for (int i = 0; i < players.Length; i++) {
								GameObject player = players[i];
								// selectedOption is cast directly to PowerupTypes, so the label
								// order in OnGUI has to follow that enum's order.
								GetComponent<PowerupsController>().GetAPowerup(player.GetComponent<MovementController>().playerNum,(PowerupTypes) selectedOption, 0f);
							}
						} else {
							GetComponent<PowerupsController>().GetAPowerup(selectedPlayer,(PowerupTypes) selectedOption, 0f);
						}
						powerupSelect = false;
						powerupMenu = false;
						debugMenu = true;
					} else {
						if (selectedOption == 9) {
							all = true;
						} else {
							selectedPlayer = selectedOption;
						}
						powerupSelect = true;
						selectedOption = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Labels are rebuilt on every call, so the autoscroll label always shows the current
	/// lockCamera value.
	/// </summary>
	void OnGUI() {
		if (debugMode) {
			if(debugMenu) {
				string autoscroll = "OFF";
				if(GetComponent<LevelManager>().lockCamera) autoscroll = "ON";
				menuTitle = "DEBUG MENU";
				menuOptions = new string[5];
				menuOptions[0] = "God mode";
				menuOptions[1] = "Power up select";
				menuOptions[2] = "Toggle autoscroll " + autoscroll;
				menuOptions[3] = "Black platforms";
				menuOptions[4] = "Kill everyone";
				numberOfOptions = 5;
			} else if(godMenu) {
				menuTitle = "GOD MODE\nPress Number to Select Player";
				menuOptions = new string[10];
				menuOptions[0] = "P1";
				menuOptions[1] = "P2";
				menuOptions[2] = "P3";
				menuOptions[3] = "P4";
				menuOptions[4] = "P5";
				menuOptions[5] = "P6";
				menuOptions[6] = "P7";
				menuOptions[7] = "P8";
				menuOptions[8] = "P9";
				menuOptions[9] = "EVERYONE";
				numberOfOptions = 10;
			} else if(powerupMenu) {
				if(powerupSelect) {
					menuTitle = "GET A POWERUP\nChoose the powerup";
					menuOptions = new string[14];
					menuOptions[0] = "Speed boost";
					menuOptions[1] = "Superpunch";
					menuOptions[2] = "Lightning";
					menuOptions[3] = "Time slow";
					menuOptions[4] = "Switch positions";
					menuOptions[5] = "Shovel punch";
					menuOptions[6] = "Iceman";
					menuOptions[7] = "Grayscale";
					menuOptions[8] = "Bomb";
					menuOptions[9] = "PitBounce";
					menuOptions[10] = "Mimicry";
					menuOptions[11] = "Shake controls";
					menuOptions[12] = "Javelin";
					menuOptions[13] = "Inverse Camera";
					numberOfOptions = 14;
				} else {
					menuTitle = "GET A POWERUP\nPress Number to Select Player";
					menuOptions = new string[10];
					menuOptions[0] = "P1";
					menuOptions[1] = "P2";
					menuOptions[2] = "P3";
					menuOptions[3] = "P4";
					menuOptions[4] = "P5";
					menuOptions[5] = "P6";
					menuOptions[6] = "P7";
					menuOptions[7] = "P8";
					menuOptions[8] = "P9";
					menuOptions[9] = "EVERYONE";
					numberOfOptions = 10;
				}
			}
			// The title sits at the top, and option i is drawn at y = 70*(i+1), so the third
			// option (i = 2) starts at y = 210.
			GUI.Button(new Rect(0,0,200,70), menuTitle);
			for(int i = 0; i < numberOfOptions; i++) {
				// The highlighted option is tinted red and all other options white.
				if(selectedOption == i) {
					GUI.color = Color.red;
					GUI.backgroundColor = Color.red;
				} else {
					GUI.color = Color.white;
					GUI.backgroundColor = Color.white;
				}
				GUI.Button(new Rect(0,70*(i+1),200,70), menuOptions[i]);
			}
		}
	}

	/// <summary>
	/// Passing true calls DebugOn on every player and false calls DebugOff.
	/// </summary>
	void AllPlayers(bool stop) {
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		
		foreach (GameObject player in players) {
			if(stop) {
				player.GetComponent<PlayerInput>().DebugOn();
			} else {
				player.GetComponent<PlayerInput>().DebugOff();
			}
		}
	}

	/// <summary>
	/// Returns true if a Jump button for any of the eight players was pressed this frame.
	/// </summary>
	bool JumpButton () {
		for(int i = 0; i < 8; i++) {
			if (Input.GetButtonDown("Jump" + (i+1))) return true;
		}
		return false;
	}

	bool RightButton () {
		if (waitABit) return false;
		for(int i = 0; i < 8; i++) {
			// The axis must pass a 0.1 dead zone and be positive, and a step starts the 0.3 second
			// debounce.
			if (new Vector3(Input.GetAxis("Run" + (i+1)),0f,0f).magnitude > 0.1f && Input.GetAxis("Run" + (i+1)) > 0f) {
				waitABit = true;
				return true;
			}
		}
		return false;
	}

	bool LeftButton () {
		// Works like RightButton, but only a negative axis value counts.
		if (waitABit) return false;
		for(int i = 0; i < 8; i++) {
			if (new Vector3(Input.GetAxis("Run" + (i+1)),0f,0f).magnitude > 0.1f && Input.GetAxis("Run" + (i+1)) < 0f) {
				waitABit = true;
				return true;
			}
		}
		return false;
	}
 }
