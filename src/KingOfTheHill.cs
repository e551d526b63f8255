/*
 * Runs a king-of-the-hill round: trigger enter and exit mark which player numbers stand on the
 * hill, and while exactly one does, that player's own countdown falls and is shown in their color.
 * The first player whose countdown reaches zero scores once, and on the master client or offline
 * the level transition starts. PlayerDies schedules a respawn that Update carries out when the
 * delay ends, through Photon for players this client controls or by plain instantiation offline.
 * Every 0.2 s hill flags for players with no object in the scene are cleared, and UpdateHill
 * applies counter values received from elsewhere.
 */
using UnityEngine;

public class KingOfTheHill : MonoBehaviour {
	public float secondsToWinIf2To5;
	public float secondsToWinIf6To9;
	
	public float secondsToRespawn = 10.0f;
	
	public ColoredObject aura1;
	public ColoredObject aura2;
	public GameObject counter;
	public GameObject transition;
	public GameObject respawnAnimation;
	
	/// <summary>
	/// Remaining seconds per player number; each only falls while that player is alone on the hill
	/// and is not restored when they leave.
	/// </summary>
	float[] playerTimers = new float[9];
	/// <summary>
	/// Number of players inside the trigger, kept by enter and exit and by the periodic presence
	/// check.
	/// </summary>
	int onHillNum;
	bool[] playersOnHill = new bool[9];
	bool[] existingPlayers = new bool[9];
	Color auraColor;
	
	float[] deathCountdowns = new float[9];
	/// <summary>
	/// Local controller index stored at death and handed to the respawned player's input.
	/// </summary>
	int[] localControllers = new int[9];
	
	bool finished = false;
	
	GameManager gameManager;
	bool won = false;
	float checkCountdown = 0;
	GameObject[] spawns;
	PlayerSpawner playerSpawner;
	PowerupsController powerupsController;
	
	TextMesh counterText;
	
	// Use this for initialization
	void Start () {
		gameManager = GameManager.instance;
		playerSpawner = gameManager.GetComponent<PlayerSpawner>();
		powerupsController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		spawns = GameObject.FindGameObjectsWithTag("Spawnpoint");
		for(int i = 0; i < 9; i++){
			playerTimers[i] = secondsToWinIf2To5;
			// The win time is chosen once from the number of Player-tagged objects at Start; more
			// than five uses the 6-to-9 setting.
			if(players.Length > 5){
				playerTimers[i] = secondsToWinIf6To9;
			}
			playersOnHill[i] = false;
			existingPlayers[i] = false;
			localControllers[i] = 0;
		}
		
		counterText = counter.GetComponent<TextMesh>();
	}
	
	void Update(){
		for(int x = 0; x < 9; x++){
			// A positive value marks a dead player waiting to respawn; the frame it crosses zero
			// the player is spawned at a random spawn point.
			if(deathCountdowns[x] > 0){
				deathCountdowns[x] -= Time.deltaTime;
				if(deathCountdowns[x] <= 0){
					int randomSpawn = Random.Range(0, spawns.Length);
					GameObject spawnedPlayer;
					if(NetworkManager.instance){
						// Online, only the client controlling this player number creates it over
						// the network; other clients spawn nothing here but still mark the player
						// alive below.
						if(NetworkManager.playersIControl[x]){
							object[] instantiationData = {x};
							spawnedPlayer = PhotonNetwork.Instantiate("Prefabs/Player", spawns[randomSpawn].transform.position, Quaternion.identity, 0, instantiationData);
							MovementController spawnedMover = spawnedPlayer.GetComponent<MovementController>();
							spawnedMover.playerNum = x;
							// Passes x/50 per player number, so player 3 gets 0.06.
							spawnedMover.MoveSpriteInZ(x / 50f);
							
							Instantiate(respawnAnimation, spawns[randomSpawn].transform.position, Quaternion.identity).GetComponent<SpriteRenderer>().color = gameManager.GetComponent<CostumesManager>().GetColor(x);
							
							// A buffered RPC is also delivered to clients that join later.
							spawnedMover.photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, x, true);
							
							spawnedPlayer.GetComponent<PlayerInput>().SetLocalNum(localControllers[x]);
							if(powerupsController.Inversed()){
								spawnedPlayer.GetComponent<PlayerInput>().ShakeControls();
							} else {
								spawnedPlayer.GetComponent<PlayerInput>().NormalControls();
							}
						}
					} else {
						spawnedPlayer = Instantiate(playerSpawner.playerObject, spawns[randomSpawn].transform.position, Quaternion.identity);
						if(powerupsController.Inversed()){
							spawnedPlayer.GetComponent<PlayerInput>().ShakeControls();
						} else{
							spawnedPlayer.GetComponent<PlayerInput>().NormalControls();
						}
						MovementController spawnedMover = spawnedPlayer.GetComponent<MovementController>();
						spawnedMover.playerNum = x;
						spawnedMover.MoveSpriteInZ(x / 50f);
						
						Instantiate(respawnAnimation, spawns[randomSpawn].transform.position, Quaternion.identity).GetComponent<SpriteRenderer>().color = gameManager.GetComponent<CostumesManager>().GetColor(x);
					}
					
					gameManager.playersAlive[x] = true;
					// After each respawn every Platform refreshes its player list.
					Platform[] platformScripts = FindObjectsOfType(typeof(Platform)) as Platform[];
					foreach (Platform platformScript in platformScripts) {
						platformScript.RefreshPlayerList();
					}
				}
			}
		}
		
		// Scoring happens only with exactly one occupant; an empty or contested hill hides the
		// counter and turns the auras white.
		if(onHillNum == 1){
			int playerOnHill = 0;
			// Takes the highest flagged index, which with a count of 1 is normally the lone
			// occupant.
			for(int i = 0; i < 9; i++){
				if(playersOnHill[i]){
					playerOnHill = i;
				}
			}
			auraColor = gameManager.GetComponent<CostumesManager>().GetColor(playerOnHill);
			counterText.color = auraColor;
			
			// Only the master or an offline game decrements the timer. The shown number is the
			// truncated time plus one, so 4.3 shows 5, and it is synced whenever that text
			// changes.
			if(!NetworkManager.instance || PhotonNetwork.isMasterClient){
				string oldText = counterText.text;
				counterText.text = ((int)playerTimers[playerOnHill] + 1).ToString();
				if(oldText != counterText.text){
					gameManager.SyncKotH(counterText.text, playerOnHill, playerTimers[playerOnHill]);
				}
				playerTimers[playerOnHill] -= Time.deltaTime;
			}
			counter.GetComponent<MeshRenderer>().enabled = true;
			// This check runs on every client, and other clients see the timer through UpdateHill.
			if(playerTimers[playerOnHill] <= 0){
				if(!won){
					SoundManager.Play("GUI/Win");
					StatTracker.ModStat ("numComplete", 1);
					// The usurper achievement goes to the client controlling the winner when any
					// other player had 1 second or less left.
					if(NetworkManager.playersIControl[playerOnHill]){
						for(int i = 0; i < 9; i++){
							if(playerTimers[i] <= 1 && i != playerOnHill){
								AchievementTracker.CompleteAchievement("usurper");
							}
						}
					}
					gameManager.updateScore(playerOnHill, 1);
					powerupsController.NoMoreTimeScale();
					Time.timeScale = 1;
					won = true;
				}
				if(!NetworkManager.instance || PhotonNetwork.isMasterClient){
					// finished makes the transition start only once even though this branch runs
					// every frame after the win.
					if (!finished) {
						CreateTransition(playerOnHill);
					}
				}
			}
		} else {
			counter.GetComponent<MeshRenderer>().enabled = false;
			auraColor = Color.white;
		}
		// Every 0.2 s, hill flags for player numbers with no Player-tagged MovementController
		// object are cleared and the count lowered, since a removed object may never raise
		// OnTriggerExit.
		if(checkCountdown <= 0){
			checkCountdown = .2f;
			
			GameObject[] remainingPlayers = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject player in remainingPlayers){
				if(player.GetComponent<MovementController>()){
					existingPlayers[player.GetComponent<MovementController>().playerNum] = true;
				}
			}
			
			for(int i = 0; i < 9; i++){
				if(playersOnHill[i] && !existingPlayers[i]){
					playersOnHill[i] = false;
					onHillNum--;
				}
				// Presence is rebuilt from scratch on each check.
				existingPlayers[i] = false;
			}
		} else {
			checkCountdown -= Time.deltaTime;
		}
		
		aura1.ChangeColor(auraColor);
		aura2.ChangeColor(auraColor);
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player"){
			if(other.gameObject.GetComponent<MovementController>()){
				// Counts each entering Player-tagged object that has a MovementController.
				playersOnHill[other.gameObject.GetComponent<MovementController>().playerNum] = true;
				onHillNum++;
			}
		}
	}
	
	void OnTriggerExit(Collider other){
		if(other.gameObject.tag == "Player"){
			if(other.gameObject.GetComponent<MovementController>()){
				playersOnHill[other.gameObject.GetComponent<MovementController>().playerNum] = false;
				onHillNum--;
			}
		}
	}
	
	public void PlayerDies(int player, int playerLocalController){
		// Starts the respawn delay that Update counts down; the controller index is reused when
		// the player reappears.
		deathCountdowns[player] = secondsToRespawn;
		localControllers[player] = playerLocalController;
	}
	
	private void CreateTransition(int player){
		finished = true;
		GameManager.instance.CreateTransition(player);
	}
	
	/// <summary>
	/// Applies the counter text and remaining time received for the occupant and plays the win
	/// sound once the time is zero or below.
	/// </summary>
	public void UpdateHill(string numberString, int playerOnHill, float playerOnHillTime){
		counterText.text = numberString;
		playerTimers[playerOnHill] = playerOnHillTime;
		if(playerOnHillTime <= 0){
			SoundManager.Play("GUI/Win");
		}
	}
}
