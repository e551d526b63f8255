/*
 * Handles a player reaching the level's checkpoint. It plays the win sound, scores the player,
 * adds elapsed seconds to each tracked player's stats and then either starts the level transition
 * or, in team run mode, only records and removes the arriving player.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public GameObject transition;
	public GameObject burst;
	public string forceLevel="";

	GameManager gameManager;
	LevelManager levelManager;
	bool checkpointReached = false; //so something only happens once

	void Start ()
	{
		gameManager = GameManager.instance;
		levelManager = GameObject.Find ("_LevelManager").GetComponent<LevelManager> ();
	}

	void OnTriggerEnter (Collider other)
	{
		if (!checkpointReached)
		{
			// A gamepad value of -1 is treated as player 0.
			int gamePad = InputParser.GetGamePad () == -1 ? 0 : InputParser.GetGamePad ();
			if (other.tag == "Player")
			{
				// In team run mode the player whose number matches the gamepad is ignored; in
				// every other mode any player counts.
				if (gameManager.gameMode != (int)gameModes.RunTeam || other.GetComponent<MovementController> ().playerNum != gamePad)
				{
					SoundManager.Play ("GUI/Win", false, 1, true);
					levelManager.checkpointReached = true;
					MovementController control = (other.GetComponent (typeof(MovementController)) as MovementController);
					gameManager.updateScore (control.playerNum, 1);

					// Whole seconds since level load are added for each of slots 0 to 8 whose
					// player data has a collider, so 42.7 seconds adds 42.
					for (int i = 0; i < 9; i++)
					{
						if(Platform.playerData[i]!=null && Platform.playerData[i].collider!=null){
							gameManager.playerStats [i].timeAlive += Mathf.FloorToInt (Time.timeSinceLevelLoad);
						}
					}

					if (control.getStunned () && NetworkManager.playersIControl [control.playerNum])
					{
						AchievementTracker.CompleteAchievement ("stuns");
						EOSAchievementManager.SendStat ("stunnedTrophies", 1);
					}

					if (gameManager.gameMode != (int)gameModes.RunTeam)
					{
						// Latching here makes later entries do nothing, so the transition starts
						// at most once.
						checkpointReached = true;

						if (levelManager.GetComponent<PowerupsController> () != null)
						{
							levelManager.GetComponent<PowerupsController> ().NoMoreTimeScale ();
						}
						// Time scale is reset after the powerups controller is stopped so the
						// transition runs at normal speed.
						Time.timeScale = 1;
						CreateTransition (control.playerNum);
						if (gameManager.gameMode != 0 && gameManager.gameMode != 5) //if not in practice mode and not in story
						{
							StatTracker.ModStat ("numComplete", 1);
						}

					}
					//multiplayer colourmaster
					else
					{
						// This branch never sets checkpointReached, so the checkpoint keeps
						// accepting players; only the first arrival's number is stored.
						if (levelManager.colourmasterFirstPlayer == -1)
						{
							levelManager.colourmasterFirstPlayer = other.GetComponent<MovementController> ().playerNum;
						}
						Destroy (other.gameObject);
					}
				}
			}
		}
	}

	private void CreateTransition (int player)
	{
		// An empty forceLevel uses the default transition; otherwise -1 and the level name are
		// passed.
		if (forceLevel == "")
		{
			GameManager.instance.CreateTransition (player);
		}
		else
		{
			GameManager.instance.CreateTransition (player, -1, forceLevel);
		}
	}

}
