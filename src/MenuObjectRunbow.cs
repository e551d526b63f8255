/*
 * Starts whatever a menu item leads to: a scene, a generated level playlist, or a return to the
 * main menu. Activate checks the DLC gate first. When online it drops a room with fewer than two
 * players. It then pushes the game mode into GameManager, and on the master client at character
 * select it syncs ready players over RPC and builds the playlist. Next it either hands the start
 * to the CostumesManager on _GameManager or calls StartApproved directly. StartApproved turns
 * playList into a transition, either through GameManager.GeneratePlayList or by mapping a negative
 * marker in its first slot to a GameManager scene number.
 */
using System;
using UnityEngine;

public class MenuObjectRunbow : MenuObject
{
	protected override void Activate()
	{
		// needDlc of none means no DLC is needed; without the DLC the item only sends focus to
		// eShopButton, if one is set.
		if (needDlc == DownloadableContent.none || UnlockTracker.dlcs.Contains(needDlc))
		{
			// Online, outside the victory screen and scene index 3, a room with fewer than two
			// players ends the session with an error message instead of starting.
			if (NetworkManager.instance && Application.loadedLevel != GameManager.instance.victoryScreenNumber && Application.loadedLevel != 3 && PhotonNetwork.room.playerCount < 2)
			{
				GameManager.instance.SetErrorMessage("disconnected because the room was empty");
				NetworkManager.instance.Disconnect();
				return;
			}
			// gameMode -1 selects mode 0 with spaceAdventure on, and a value above 0 replaces
			// GameManager's mode; 0 leaves both as they are.
			if (gameMode == -1)
			{
				this.gameManager.gameMode = 0;
				this.gameManager.spaceAdventure = true;
			}
			if (gameMode > 0)
			{
				this.gameManager.gameMode = gameMode;
			}
			if (gameMode == (int)gameModes.RunTeam)
			{
				GameManager.SetPadCam(true);
			}
			// Only the master client, and only while a CharacterSelect exists in the scene,
			// reports readiness and rebuilds the shared player lists and the playlist.
			if (NetworkManager.instance && PhotonNetwork.isMasterClient && UnityEngine.Object.FindObjectOfType<CharacterSelect>())
			{
				PhotonView photonView = PhotonView.Get(GameObject.Find("_GameManager"));
				CharacterSelect[] characterSelects = UnityEngine.Object.FindObjectsOfType<CharacterSelect>();
				foreach (CharacterSelect characterSelect in characterSelects)
				{
					// Any state past inactive counts as ready. Unready slots are removed from the
					// lists on all clients, so stale players do not stay in.
					bool ready = characterSelect.state > CharacterSelectStates.inactive;
					// Targets the master client, which the check above makes this client.
					photonView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, new object[]
					{
						characterSelect.playerNum,
						ready
					});
					if (ready)
					{
						Debug.Log("Calling AddPlayerToLists with parameters: " + characterSelect.playerNum + ", 0, " + NetworkManager.playersControl[characterSelect.playerNum] + "; from MOR.Activate");
					}
					if (ready)
					{
						NetworkManager.instance.photonView.RPC("AddPlayerToLists", PhotonTargets.All, new object[]
						{
							characterSelect.playerNum,
							NetworkManager.playersControl[characterSelect.playerNum],
							NetworkManager.playerNames[characterSelect.playerNum],
							0
						});
					}
					else
					{
						NetworkManager.instance.photonView.RPC("RemovePlayerFromLists", PhotonTargets.All, new object[]
						{
							characterSelect.playerNum
						});
					}
				}
				// A private game closes the room and goes to the game settings scene as a
				// one-entry playlist; a public game gets one marker per level for its mode.
				if (!NetworkManager.instance.publicGame)
				{
					NetworkManager.instance.Close();
					this.playList = new int[]
					{
						this.gameManager.gameSettingsNumber
					};
				}
				else
				{
					// Modes 1, 2 and 3 fill the list with -1, -2 or -3, repeated runLevels,
					// kingLevels or arenaLevels times; runLevels of 4 in mode 1 gives {-1, -1, -1,
					// -1}. Any other mode keeps the playList set on the object. Because
					// NetworkManager.instance is set here, StartApproved hands this list to
					// GeneratePlayList.
					switch (this.gameManager.gameMode)
					{
					case 1:
						this.playList = new int[NetworkManager.instance.runLevels];
						for (int j = 0; j < NetworkManager.instance.runLevels; j++)
						{
							this.playList[j] = -1;
						}
						break;
					case 2:
						this.playList = new int[NetworkManager.instance.kingLevels];
						for (int j = 0; j < NetworkManager.instance.kingLevels; j++)
						{
							this.playList[j] = -2;
						}
						break;
					case 3:
						this.playList = new int[NetworkManager.instance.arenaLevels];
						for (int j = 0; j < NetworkManager.instance.arenaLevels; j++)
						{
							this.playList[j] = -3;
						}
						break;
					}
				}
			}
			// Online, every such item clears hasGMP and forces repeatCharacters on, whatever the
			// inspector set; repeatCharacters is later passed to GeneratePlayList.
			if (NetworkManager.instance)
			{
				this.hasGMP = false;
				this.repeatCharacters = true;
			}
			// With request set, the start goes through the CostumesManager on _GameManager instead
			// of StartApproved being called here.
			if (this.request)
			{
				GameObject.Find("_GameManager").GetComponent<CostumesManager>().RequestStart(base.gameObject);
			}
			else
			{
				this.StartApproved();
			}
			// The chained item runs after this item's start step, whether that step was deferred
			// or not.
			if (this.activateAfterMe)
			{
				this.activateAfterMe.ActivateByForce();
			}
			// Writes the same option fields as MenuObjectSettings.SaveSettings and asks for a
			// priority save.
			if (this.saveGameSettings)
			{
				SaveManager.saveFile.optionsSaved = true;
				SaveManager.saveFile.language = (int)LocalizationDictionary.language;
				SaveManager.saveFile.fun = (int)MenuObjectSettings.fun;
				SaveManager.saveFile.musicVolume = MenuObjectSettings.musicVolume;
				SaveManager.saveFile.sfxVolume = MenuObjectSettings.sfxVolume;
				SaveManager.saveFile.voicesVolume = MenuObjectSettings.voicesVolume;
				SaveManager.saveWhenAble = true;
				SaveManager.prioritySave = true;
				SaveManager.FileSave();
				return;
			}
		}
		else if (this.eShopButton != null)
		{
			base.Jump(this.eShopButton.gameObject, directions.forward);
		}
	}

	/// <summary>
	/// gameManager falls back to GameManager.instance, so this also works when called from outside
	/// Activate. Returns early for a menu return or for an empty non-repeating list. Otherwise,
	/// while no transition has started, it applies player limits and then either generates a
	/// playlist or resolves playList[0] and transitions to it.
	/// </summary>
	public void StartApproved()
	{
		if (!this.gameManager)
		{
			this.gameManager = GameManager.instance;
		}
		// The two back flags are checked independently, so both can run; backToMenu then marks the
		// transition as started and ends the method.
		if (this.backButNotToMenu)
		{
			this.gameManager.GoingBackInMenus();
		}
		if (this.backToMenu)
		{
			this.gameManager.BackToMenu();
			this.transitionStart = true;
			return;
		}
		// An empty non-repeating list transitions with -1 even when transitionStart is already
		// set.
		if (this.playList.Length == 0 && !this.repeatList)
		{
			this.TransitionFunction(-1);
			return;
		}
		if (!this.transitionStart)
		{
			// Limits apply only when positive, so the defaults 1 and 9 reach GameManager unless
			// the inspector sets 0 or less.
			if (GameManager.instance && this.minPlayers > 0)
			{
				GameManager.instance.setMinPlayers(this.minPlayers);
			}
			if (GameManager.instance && this.maxPlayers > 0)
			{
				GameManager.instance.setMaxPlayers(this.maxPlayers);
			}
			// Generation happens when asked for, when the list repeats, or whenever online.
			// allowRepeatedLevels is copied only for non-repeating lists, and limitRepeatedLevels
			// is forced on for the static MenuObjectSettings.playList. Setting transitionStart
			// stops a second call from getting this far.
			if (this.createPlayList || this.repeatList || NetworkManager.instance)
			{
				if (!this.repeatList)
				{
					this.gameManager.allowRepeatedLevels = this.allowRepeatedLevels;
				}
				this.gameManager.autoAddEnd = true;
				if (!this.useGameSettings)
				{
					this.gameManager.limitRepeatedLevels = this.repeatList;
					this.gameManager.GeneratePlayList(this.playList, this.repeatList, this.repeatCharacters);
				}
				else
				{
					this.gameManager.limitRepeatedLevels = true;
					this.gameManager.GeneratePlayList(MenuObjectSettings.playList, this.repeatList, this.repeatCharacters);
				}
				this.transitionStart = true;
				return;
			}
			// playList[0] is resolved in place: -10 to -16 become GameManager scene numbers, and
			// any other value passes through unchanged; {-13} becomes optionsNumber. The slot is
			// overwritten, so a later call finds the number, not the marker.
			switch (this.playList[0])
			{
			case -16:
				// With abowminationCheat set, -16 goes to randomRunEasyLow with the original
				// palette and GetOutOfTheWay music, and the cheat is cleared so it applies to one
				// start only.
				if (!this.gameManager.abowminationCheat)
				{
					if (this.gameManager.gameMode == 0)
					{
						if (GameManager.instance.spaceAdventure)
						{
							// In space adventure, spaceFirstTime true picks
							// spaceChallengeMenuNumber and false the next number; for the plain
							// adventure the test is the other way, adventureFirstTime false picks
							// challengeMenuNumber and true the next number.
							if (SaveManager.saveFile.spaceFirstTime)
							{
								this.playList[0] = this.gameManager.spaceChallengeMenuNumber;
							}
							else
							{
								this.playList[0] = this.gameManager.spaceChallengeMenuNumber + 1;
							}
						}
						else
						{
							if (!SaveManager.saveFile.adventureFirstTime)
							{
								this.playList[0] = this.gameManager.challengeMenuNumber;
							}
							else
							{
								this.playList[0] = this.gameManager.challengeMenuNumber + 1;
							}
							Debug.Log("Adventure " + this.playList[0] + " because first time " + SaveManager.saveFile.adventureFirstTime.ToString());
						}
					}
					else if (this.gameManager.gameMode == 5)
					{
						this.playList[0] = this.gameManager.bowhemothNumber;
					}
					else
					{
						this.playList[0] = this.gameManager.gameSettingsNumber;
					}
				}
				else
				{
					this.playList[0] = this.gameManager.randomRunEasyLow;
					this.gameManager.abowminationCheat = false;
					this.gameManager.SetPalette(ColourPalette.original);
					this.gameManager.currentMusic = "GetOutOfTheWay";
				}
				break;
			case -15:
				this.playList[0] = this.gameManager.explainColourmasterNumber;
				break;
			case -14:
				this.playList[0] = this.gameManager.galleryNumber;
				break;
			case -13:
				this.playList[0] = this.gameManager.optionsNumber;
				break;
			case -12:
				this.playList[0] = this.gameManager.onlineMenuNumber;
				break;
			case -11:
				this.playList[0] = this.gameManager.gameSettingsNumber;
				break;
			case -10:
				this.playList[0] = this.gameManager.challengeMenuNumber;
				break;
			}
			this.TransitionFunction(this.playList[0]);
		}
	}

	/// <summary>
	/// Scene numbers or negative markers; the first entry is resolved by StartApproved, and
	/// Activate may replace the whole list online.
	/// </summary>
	public int[] playList;

	public GameObject mySplashScreen;

	public bool hasGMP;

	public bool createPlayList;

	public int gameMode;

	public bool allowRepeatedLevels;

	public bool repeatList;

	public bool repeatCharacters;

	public bool backToMenu;

	public bool backButNotToMenu;

	public bool useGameSettings;

	public bool saveGameSettings;

	public bool request;

	public DownloadableContent needDlc;

	public MenuObject eShopButton;

	/// <summary>
	/// Pushed to GameManager only when above 0, as is maxPlayers.
	/// </summary>
	public int minPlayers = 1;

	public int maxPlayers = 9;
}
