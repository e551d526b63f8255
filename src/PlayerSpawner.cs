/*
 * Spawns one player object per active slot, out of nine, at spawn points tagged in the scene,
 * either at Start or after each level load. Offline play uses random spawn points and instantiates
 * locally; online play places this client's players through Photon in score order. After spawning,
 * the slot flags are copied into GameManager's playersAlive and, during a running game that is not
 * a tie, into played.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour {
	public GameObject playerObject; //game object to spawn
	public int numPlayers = 9; //player number to spawn (can be retrieved via settings on game manager)
	List<GameObject> spawns = new List<GameObject>(); //list of spawn points in map
	/// <summary>
	/// playing marks the slots to spawn this round; played keeps the slots that took part in the
	/// current game.
	/// </summary>
	bool[] playing = {true, true, true, true, true, true, true, true, true};
	bool[] played = new bool[9];
	
	public string[] colorString;
	
	GameManager gameManager;
	
	bool inChallenge;
	
	void Start () {
		gameManager = GameManager.instance;
		spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint")); //finds all spawn points in the current map
		GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
		
		PrepareForAnotherGame ();
		// Players already in the scene prevent a second spawn.
		if (spawns.Count > 0 && allPlayers.Length == 0)
		{
			SpawnPlayers();
		}
	}
	
	public void PrepareForAnotherGame ()
	{
		playing = new bool[9];
		played = new bool[9];
		
		for (int i = 0; i < playing.Length; i ++)
		{
			playing[i] = true;
		}
	}
	
	void OnLevelWasLoaded (int level)
	{
		if (Application.loadedLevelName != "Loading" && NetworkManager.tryingToConnect == false){
			spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint")); //finds all spawn points in the current map
			GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
			// Spawning happens only outside the Loading scene, with spawn points and no players
			// present, above build index 9, and only on the spawner attached to GameManager's
			// object.
			if (spawns.Count > 0 && allPlayers.Length == 0 && Application.loadedLevel > 9 && this.gameObject == GameManager.instance.gameObject)//prevents spawning in menu or win screens
			{
				
				// Challenge mode is detected by the challenge manager clone's object name.
				inChallenge = GameObject.Find ("_ChallengeManager(Clone)") != null;
				
				Debug.Log ("debug #1 -- "+spawns.Count+" "+Application.loadedLevel);
				
				SpawnPlayers();
			}
		}
	}
	
	public void setPlaying(bool[] isPlaying)//if other scripts need to know who is playing
	{
		playing = isPlaying;
	}
	
	public bool getPlaying(int player)//if other scripts need to know if a specific player is playing
	{
		return played[player];
	}
	
	public bool getPlayed (int player)
	{
		return played[player];
	}
	
	public int PlayersNum ()
	{
		int output = 0;
		for (int i = 0; i < 9; i ++)
		{
			output += played[i] ? 1 : 0;
		}
		return output;
	}
	
	public void SpawnPlayers() {//spawns players

		if (Application.loadedLevel != 1){
		
			if (!gameManager)
			{
				gameManager = GameManager.instance;
			}
			
			CostumesManager cm = GetComponent<CostumesManager>();
			for (int i = 0; i < playing.Length; i ++)
			{
				// With character select in use, or online, each slot comes from its ready state or
				// testing mode, except the gamepad slot left out when IsItCMaster is true.
				if (cm.noCharacterSelect == false || NetworkManager.instance)
				{
					if (gameManager.IsItCMaster () && i == InputParser.GetGamePad())
					{
						playing [i] = false;
					}
					else
					{
						playing [i] = cm.GetReadyPlayers(i) || cm.getTesting ();
					}
				}
				
				// In a tie only the tied players stay in.
				if (playing[i] == true && gameManager != null && gameManager.isItTie())
				{
					playing[i] = gameManager.getTiedPlayer(i);
				}
			}

            if (NetworkManager.instance == null && NetworkManager.tryingToConnect == false)
            {
                for (int i = 0; i < numPlayers; i++)
                {
                    if (playing[i] && spawns.Count > 0)
                    {
                        // A spawn point is picked at random, or the lowest one in a challenge, and
                        // removed once used so no two players in one call share it.
                        int spawnOrder = UnityEngine.Random.Range(0, spawns.Count);
                        if (inChallenge)
                        {
                            for (int j = 0; j < spawns.Count; j++)
                            {
                                if (spawns[j].transform.position.y < spawns[spawnOrder].transform.position.y)
                                {
                                    spawnOrder = j;
                                }
                            }
                        }

                        GameObject newPlayer = Instantiate(playerObject, spawns[spawnOrder].transform.position, Quaternion.identity);
                        MovementController mc = newPlayer.GetComponent<MovementController>();
                        mc.playerNum = i;
                        // Each slot's sprite is offset in z by slot/50; slot 4 gets 0.08.
                        mc.MoveSpriteInZ(i / 50.0f);
                        spawns.RemoveAt(spawnOrder);
                    }
                }
            } else {
                SpawnPlayersOnline();
			}

			if (gameManager == null)//make sure that gameManager instance assigned
			{
				gameManager = GameManager.instance;
			}
			
			if (gameManager.IsAGameRunning() && !gameManager.isItTie())
			{
				for (int i = 0; i < 9; i ++)
				{
					played[i] = playing[i];
				}
			}
			
			//always do this
			gameManager.playersAlive = new bool[9];
			for (int i = 0; i < 9; i ++)
			{
				gameManager.playersAlive[i] = playing[i];
			}
		}
	}

	void SpawnPlayersOnline()
	{
	    Debug.Log("debug #3");
		int localPlayerNum = 0;
		spawns = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawnpoint")); //finds all spawn points in the current map
		
		// Spawn points are sorted by ascending height, so GetSpawnOrder's index picks from the
		// bottom up.
		spawns.Sort((x,y) => x.transform.position.y == y.transform.position.y ? 0 : x.transform.position.y > y.transform.position.y ? 1 : -1);
		
		for (int i = 0; i < numPlayers; i ++) {
			if (Application.loadedLevel != 3 && NetworkManager.slotsIControl[i]) {
				if (!gameManager.isItTie () || gameManager.getTiedPlayer (i))
				{
					if (NetworkManager.playersIControl[i])
					{
						// The slot travels as instantiation data, and the buffered RPC also gives
						// the slot number to clients that join later.
						GameObject newPlayer = PhotonNetwork.Instantiate("Prefabs/Player", spawns[GetSpawnOrder (i)].transform.position, Quaternion.identity, 0, new object[]{i});
						MovementController mc = newPlayer.GetComponent<MovementController>();

						mc.photonView.RPC ("SyncPlayerNum", PhotonTargets.OthersBuffered, i, false);
						mc.playerNum = i;
						mc.MoveSpriteInZ(i/50.0f);
						
						newPlayer.GetComponent<PlayerInput>().SetLocalNum(localPlayerNum); //associates gamepads with the players they control
					}
				}
				// localPlayerNum counts every slot this client controls, tied or not, so gamepad
				// indexes match slot order.
				localPlayerNum ++;
			}
		}
	}

	int GetSpawnOrder (int playerNum)
	{
		// The key score*10+slot breaks score ties by slot number; the result counts playing slots
		// with a higher key, so the leader gets 0, the lowest spawn. Slot 2 with score 3 (key 32)
		// behind slot 5 with score 3 (key 35) gets 1.
		int thisScore = gameManager.getScore (playerNum)*10+playerNum;

		int spawnOrder = 0;

		for (int i = 0; i < numPlayers; i ++)
		{
			if (i != playerNum && playing [i])
			{
				int otherScore = gameManager.getScore (i)*10+i;
				if (otherScore > thisScore)
				{
					spawnOrder ++;
				}
			}
		}

		return spawnOrder;
	}
}
