/*
 * Configures the scene's NetworkManager from public flags when activated. It can also start an
 * online match through ConnectSucceeded, which resets the connection tracking, sets up gameManager
 * for two to nine players and begins the transition. Public or private is applied before the game
 * mode, so the publicGame check there sees the new setting.
 */
using UnityEngine;

public class MenuObjectNetwork : MenuObject {

	private NetworkManager networkManager;

	public bool setPublic;
	public bool setPrivate;
	public bool setJoin;
	public bool setHost;
	/// <summary>
	/// -1 leaves the mode unchanged; only 1 to 3 are applied.
	/// </summary>
	public int setGameMode = -1;
	/// <summary>
	/// Only 1 to 4 local players are applied.
	/// </summary>
	public int setNumberOfPlayers = -1;
	
	public bool setPassword;
	public bool connect;
	public bool disconnect;


	protected override void Activate(){

		//Find the NetworkManager if we don't already have it
		if (!networkManager){
			networkManager = FindObjectOfType<NetworkManager>();
		}
		if (setPublic){
			networkManager.PublicGame();
		}
		if (setPrivate){
			networkManager.PrivateGame("");
		}

		if (setJoin){
			networkManager.host = false;
		}
		if (setHost){
			networkManager.host = true;
		}

		if (setGameMode > 0 && setGameMode < 4) {
			networkManager.myGameMode = setGameMode;
			if (networkManager.publicGame){
				// The lobby type follows the game mode only for public games.
				networkManager.myLobbyType = setGameMode;
			}
		}
		if (setNumberOfPlayers > 0 && setNumberOfPlayers < 5) {
			networkManager.localPlayersNum = setNumberOfPlayers;
		}

		if (setPassword){
			networkManager.Keyboard (this);
		}

		// transitionStart, set in ConnectSucceeded, stops repeated activation from starting the
		// transition twice.
		if (connect == true && !transitionStart) {
			ConnectSucceeded();
		}

		if (activateAfterMe){
			activateAfterMe.ActivateByForce();
		}
	}

	public void ConnectSucceeded(){
		Debug.Log ("NOW " + gameObject.name);
		// Nine slots, matching the maximum of nine players set below.
		NetworkManager.playersInGame = new bool [9];
		NetworkManager.tryingToConnect = true;

		if (networkManager.myGameMode != -1) {
			gameManager.gameMode = networkManager.myGameMode;
		}
		gameManager.setMinPlayers (2);
		gameManager.setMaxPlayers (9);
		gameManager.allowRepeatedLevels = false;
		gameManager.autoAddEnd = false;
		gameManager.GeneratePlayList (new int[]{3}, false, false);
		transitionStart = true;
		TransitionFunction(-1);
	}

}
