/*
 * Hands out powerups to players and runs their timed effects. GetAPowerup starts the PowerupEffect
 * coroutine. It picks a powerup from the inspector flags, the active package or the game manager's
 * per-mode tables, and tells other network peers which one was chosen. It then shows an icon,
 * waits, applies the effect and starts PowerupStop to undo it after that powerup's duration.
 * Update drives the gradual parts of two effects, the slow-motion ramp and the camera flip, from
 * flags that the coroutines set, and both share one timer t. The stopTimeScaling flag, set and
 * cleared through NoMoreTimeScale and BackToTimeScale, keeps time-scale effects from overlapping a
 * place swap, and at start the scene's boxes are trimmed to howManyPowerups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerupsController: MonoBehaviour
{
    //stats
    public int howManyPowerups;

    //specific controls
    public bool specificPowerup;
    /// <summary>
    /// Powerup given when specificPowerup is set and the caller passed no option; in the random
    /// path a lone player still gets speed boost first.
    /// </summary>
    public PowerupTypes whichSpecificPowerup;
    /// <summary>
    /// When true, picks skip packages and place-based tables and draw from midPowerups for
    /// everyone.
    /// </summary>
    public bool randomPowerups;
    public bool respawnPowerup;
    public float respawnSeconds;
    public bool dontRemovePowerups;

    /// <summary>
    /// Delay between showing the pickup icon and applying the effect; a nonzero caller delay
    /// replaces it. The durations below are waited with WaitForSeconds, which runs on scaled time,
    /// so they stretch in real time while timeScale is below 1.
    /// </summary>
    public float powerupSeconds = 1;
    public float speedBoostSeconds = 2;
    public float superPunchSeconds = 8;
    public float lightningSeconds = 6;
    public float timeFreezeSeconds = 3;
    public float placeSwapSeconds = 0.1f;
    public float shovelPunchSeconds = 8;
    public float icemanSeconds = 8;
    public float icemanSlippery = 5;
    public float grayscaleSeconds = 8;
    public float bombFuseSeconds = 3;
    public float bombRadius = 4;
    public float mimicrySeconds = 8;
    public float shakeControllsSeconds = 5;
    public float cameraInverseSeconds = 8;
    public float timeFastSeconds = 1.5f;
    
    //powerup objects
    public GameObject lightningObject;
    public GameObject electrifiedHueObject;
    public GameObject electrifiedValObject;
    public GameObject shockParticlesObject;
    public GameObject imgObject;
    public GameObject whiteScreenObject;
    public GameObject timeSlowParticleObject;
    public GameObject switchParticleObject;
    public GameObject grayScaleParticleObject;
    public GameObject mimicryParticleObject;
    public GameObject cameraInverseParticleObject;
    public GameObject timeFastParticleObject;

    public Texture[] powerupTextures;

    //COLISSION STUFF
    public bool[] extraPunch;
    public bool[] backwardsPunch;
    public float runningHorizontalOffset;
    public float runningVerticalOffset;

    //keep last powerup from repeating
    PowerupTypes lastPowerup = PowerupTypes.nothing;

    public bool bombKills;

    public Vector3 bounceForce;
    public float minJavelinPower;
    public float maxJavelinPower;
    public float javelinTimeForMax;

    //packages
    public PowerupPackage[] powerupPackages;
    /// <summary>
    /// Package whose type matches gameManager.powerupPackage, set in Start; it stays null when none
    /// matches, which sends picks past the package branch.
    /// </summary>
    PowerupPackage currentPackage;

    

    GameManager gameManager;
    GameObject[] powerups;
    AudioSource music;
    
    /// <summary>
    /// Flags set by the coroutines and consumed by Update: the vignette pair ramps timeScale and
    /// music pitch, the inverse pair flips the camera. Each clears itself when its ramp ends.
    /// </summary>
    bool activateVignette;
    bool disactivateVignette;
    bool activateOppositeVignette;
    bool disactivateOppositeVignette;
    bool activateInverse;
    bool disactivateInverse;
    /// <summary>
    /// True from the start of a camera flip until its PowerupStop runs; it blocks a second flip and
    /// is exposed through Inversed.
    /// </summary>
    bool inversed;

    /// <summary>
    /// While true, the slow-motion ramp, the camera flip and new place swaps leave Time.timeScale
    /// alone; set by NoMoreTimeScale and cleared by BackToTimeScale.
    /// </summary>
    bool stopTimeScaling;

    /// <summary>
    /// Progress of whichever ramp Update is running, reset to 0 once it passes 1; the vignette and
    /// inverse ramps both read and write it.
    /// </summary>
    float t;

    /// <summary>
    /// Player numbers of the two players in a running place swap, -1 when none; IsSwitching reads
    /// them.
    /// </summary>
    int usingSwitch1 = -1;
    int usingSwitch2 = -1;

    // Use this for initialization
    void Start()
    {

        gameManager = GameManager.instance;
        MusicManager.SetPitch(1);
        stopTimeScaling = false;
        //get the linked object references up and running.
        //array of all powerups
        powerups = GameObject.FindGameObjectsWithTag("Powerup");
        //hide some of them if there are too many
        if(powerups.Length > howManyPowerups)
        {
            // Hides one box per excess: with 10 boxes and howManyPowerups 6 this calls
            // HideOnePowerup 4 times. The array is not rebuilt, so the count is fixed before the
            // loop starts.
            for(int i = 0; i<powerups.Length - howManyPowerups; ++i)
            {
                HideOnePowerup();
            }
        }

        //set the current packege
        foreach (PowerupPackage package in powerupPackages)
        {
            // If several packages share a type, the last one wins.
            if (package.type == gameManager.powerupPackage)
            {
                currentPackage = package;
            }
        }


    }

    void Update()
    {
        // During a level transition any leftover pitch change is reset every frame.
        if (LevelTransition.instance && MusicManager.GetPitch() != 1)
        {
            MusicManager.SetPitch(1);
        }

        if (activateVignette)
        {
	    if(!stopTimeScaling)
	    {
	            // Time.deltaTime is itself scaled, so the ramp slows as timeScale falls and t
	            // takes more than one real second to reach 1. At t = 0.5, timeScale is 0.665 and
	            // pitch is 0.75.
	            t += Time.deltaTime;
	            Time.timeScale = Mathf.Lerp(1, 0.33f, t);
	            MusicManager.SetPitch(Mathf.Lerp(1, 0.5f, t));
	            // 1/1 is the integer 1, so the ramp ends once t passes 1, leaving timeScale near
	            // 0.33 until disactivateVignette runs.
	            if (t > 1/1)
	            {
	                t = 0;
	                activateVignette = false;
	            }
	    }
            
        }
        else if (disactivateVignette)
        {
	    if (!stopTimeScaling)
	    {
	            t += Time.deltaTime;
	            // Mirror of the slow-down ramp, from 0.33 back to 1; its endpoints must match
	            // those above or time would jump.
	            Time.timeScale = Mathf.Lerp(0.33f, 1, t);
	            MusicManager.SetPitch(Mathf.Lerp(0.5f, 1, t));
	            if (t > 1/1)
	            {
	                t = 0;
	                disactivateVignette = false;
	            }
	     }
        }
        // The vignette and inverse blocks are separate ifs sharing t, so both can advance it in
        // one frame.
        if (activateInverse)
        {
            // A level transition cancels the flip at once, restores the normal size 13 and skips
            // the rest of Update.
            if (LevelTransition.instance)
            {
                activateInverse = false;
                Camera.main.orthographicSize = 13;

                return;
            }
            // 2/0.01f is 200. The flip runs while timeScale is 0.01, so scaled deltaTime times 200
            // is twice the real frame time, and t reaches 1 in about half a real second.
            t += Time.deltaTime * (2/0.01f);
            // Lerping the orthographic size from 13 through 0 to -13 turns the projection upside
            // down; the reverse block below brings it back to 13.
            Camera.main.orthographicSize = Mathf.Lerp(13, -13, t);
            if (t > 1)
            {
                t = 0;
                activateInverse = false;
                // Ending the flip releases the 0.01 time scale set by the cameraInverse effect or
                // by PowerupStop, unless time scaling is held.
                if (!stopTimeScaling)
                {
                    Time.timeScale = 1;
                }
            }
        }
        else if (disactivateInverse)
        {
            if (LevelTransition.instance)
            {
                disactivateInverse = false;
                Camera.main.orthographicSize = 13;

                return;
            }
            t += Time.deltaTime * (2/0.01f);
            Camera.main.orthographicSize = Mathf.Lerp(-13, 13, t);
            if (t > 1)
            {
                t = 0;
                disactivateInverse = false;
                if (!stopTimeScaling)
                {
                    Time.timeScale = 1;
                }
            }
        }
    }

    //takes a powerup object and disables it.
    void HideOnePowerup()
    {
        // Runs only offline or on the master client, so in a networked game one side does the
        // hiding.
        if (!NetworkManager.instance || PhotonNetwork.isMasterClient)
        {
            int randomNumber = Random.Range(0, powerups.Length); //random one to remove

            // Only a box with an enabled collider is hidden. Otherwise the method retries with a
            // new random pick, as long as more than one Powerup-tagged object exists.
            if (powerups[randomNumber].GetComponent<Collider>().enabled)
            {

                //remove it
                powerups[randomNumber].GetComponent<PowerupBox>().Hide(); ;
            }
            else if (GameObject.FindGameObjectsWithTag("Powerup").Length > 1)
            {
                HideOnePowerup();
            }
        }
    }

    /// <summary>
    /// Returns a random box whose collider is disabled. The loop has no other exit, so callers need
    /// at least one such box.
    /// </summary>
    public PowerupBox GetAFreePowerup() {
        int randomNumber;
        do
        {
            randomNumber = Random.Range(0, powerups.Length);
        }
        while (powerups[randomNumber].GetComponent<Collider>().enabled);

        return powerups[randomNumber].GetComponent<PowerupBox>();
    }
    /// <summary>
    /// Public entry point. A nonzero newDelay replaces the standard icon delay, notFromBox
    /// suppresses the icon, and setRandom is the index used to pick a place-swap partner, with -1
    /// meaning choose one here.
    /// </summary>
    public void GetAPowerup(int playerNum, PowerupTypes selectedOption, float newDelay = 0, bool notFromBox = false, int setRandom = -1)
    {
        StartCoroutine(PowerupEffect(playerNum, selectedOption, newDelay, notFromBox, setRandom));
    }

    IEnumerator PowerupEffect(int playerNum, PowerupTypes selectedOption, float newDelay, bool noIcon, int setRandom)
    {
        //utiltiy values
        int controllerNum = -1;

        //array of all players
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // controllerNum becomes the index in players of the player with playerNum, or stays -1 if
        // that player is no longer in the scene; the effects check it before touching the picker.
        MovementController[] playerControllers = new MovementController[players.Length];
        for (int i=0; i < players.Length; i++)
        {
            playerControllers[i] = players[i].GetComponent<MovementController>();
            if(playerControllers[i].playerNum == playerNum)
            {
                controllerNum = i;
            }
        }

        LevelManager lmanager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
        PowerupTypes currentPowerup = PowerupTypes.nothing;

        //which powerup?
        int randomChance = Random.Range(0, 20); //the randomess of each powerups
        if (!randomPowerups)
        {

            // Non-random order of precedence: explicit option, then specificPowerup, then package,
            // then a lone player's speed boost, then the per-mode tables.
            if (selectedOption != PowerupTypes.nothing)
            {
                currentPowerup = selectedOption;
            }
            else if (specificPowerup)
            {
                currentPowerup = whichSpecificPowerup;
            }
            else if (gameManager.powerupPackage != PowerupPackageTypes.allPowerups && currentPackage != null && gameManager.gameMode != 2 && gameManager.gameMode != 4) //no rubberbanding
            {
                //means that the person is alone!
                if (players.Length == 1 && currentPackage.superSpeedIfAlone)
                {
                    currentPowerup = PowerupTypes.speedBoost;
                }
                else
                {
                    currentPowerup = currentPackage.powerups[randomChance];
                }

            }
            else if (players.Length == 1)
            {
                currentPowerup = PowerupTypes.speedBoost;
            }
            else
            {
                int safeguard = 0;
                int returnCount = 0;

                // In mode 1 the pick depends on race position, computed once before the retry
                // loop.
                if (gameManager.gameMode == 1)
                {
                    foreach (GameObject p in players)
                    {
                        if (lmanager.PlayerDistanceFromScroll(p.GetComponent<MovementController>().playerNum) < lmanager.PlayerDistanceFromScroll(playerNum)) returnCount++;
                    }
                }
                // Each pass steps randomChance forward, wrapping from 19 to 0, so retries walk the
                // table in order. A candidate is rejected if it is nothing, repeats lastPowerup,
                // or is timeSlow, lightning or placeSwap while timeScale is not 1. After 10 passes
                // the last candidate is kept even if it would be rejected.
                do //This cycle checks for nothing and doth not repeat the last powerup
                {



                    switch (gameManager.gameMode)
                    {
                        case 1:
                            // returnCount is how many players are closer to the scroll than this
                            // one, so last place gives 1. With 4 players, 0 gives 0 (front
                            // table), 1 and 2 give a third and two thirds (mid), and 3 gives 1
                            // (back).
                            float returnPlace = (float)returnCount / (float)(players.Length - 1);
                            // A lone player was handled earlier, so players.Length is at least 2
                            // and the division above is never by zero. With 2 players returnPlace
                            // is only 0 or 1, so they get only the front or back table.
                            if (returnPlace < 0.25f)
                            {
                                currentPowerup = gameManager.frontPowerups[randomChance];
                            }
                            else if (returnPlace > 0.75f)
                            {
                                currentPowerup = gameManager.backPowerups[randomChance];
                            }
                            else
                            {
                                currentPowerup = gameManager.midPowerups[randomChance];
                            }
                            break;
                        case 2:
                            currentPowerup = gameManager.kothPowerups[randomChance];
                            break;
                        case 3:
                            currentPowerup = gameManager.arenaPowerups[randomChance];
                            break;
                        case 4:
                            currentPowerup = gameManager.colourmasterPowerups[randomChance];
                            break;
                        default:
                            // Modes without a table alternate between speed boost and super punch,
                            // because whichever one differs from lastPowerup is chosen.
                            currentPowerup = (lastPowerup != PowerupTypes.speedBoost) ? PowerupTypes.speedBoost : PowerupTypes.superPunch;
                            break;

                    }
                    randomChance++;
                    if (randomChance >= 20)
                    {
                        randomChance = 0;
                    }
                    safeguard++;
                } while ((currentPowerup == PowerupTypes.nothing || currentPowerup == lastPowerup || 
                    ((currentPowerup == PowerupTypes.timeSlow || currentPowerup == PowerupTypes.lightning) && Time.timeScale != 1) 
                    || (currentPowerup == PowerupTypes.placeSwap && Time.timeScale != 1)) && safeguard < 10);
            }
        } else //random random power all the time
        {
            // In random mode a lone player gets speed boost even over an explicit option.
            if (players.Length == 1)
            {
                currentPowerup = PowerupTypes.speedBoost;
            } else if (selectedOption != PowerupTypes.nothing)
            {
                currentPowerup = selectedOption;
            }
            else if (specificPowerup)
            {
                currentPowerup = whichSpecificPowerup;
            }
            else
            {
                if(players.Length == 1)
                {
                    currentPowerup = PowerupTypes.speedBoost;
                }
                else
                {
                    // Unlike the loop above, this one has no pass limit. It draws a fresh random
                    // index each time until a candidate passes the same rejection test.
                    do
                    {  // This cycle checks for nothing and doth not repeat the last powerup
                        currentPowerup = gameManager.midPowerups[Random.Range(0, 20)];
                    } while (currentPowerup == PowerupTypes.nothing || currentPowerup == lastPowerup ||
                        ((currentPowerup == PowerupTypes.timeSlow || currentPowerup == PowerupTypes.lightning) && Time.timeScale != 1) 
                        || (currentPowerup == PowerupTypes.placeSwap && Time.timeScale != 1));
                }
               

            }

        }
        // Recorded for every pick, explicit and forced ones included, so the next table pick
        // avoids it.
        lastPowerup = currentPowerup;

        //initial powerup animation
        if (currentPowerup == PowerupTypes.lightning)
        {
            SoundManager.Play("Powerup/Lightning", false, 1);
        }

        // A setRandom at or past the player count falls back to 0. A value of -1 is not caught by
        // that test and means choose here: with 3 players, 5 becomes 0 and -1 becomes 0, 1 or 2.
        int tempRandom = setRandom;
        if(tempRandom >= players.Length)
        {
            tempRandom = 0;
        }
        if(tempRandom == -1)
        {
            tempRandom = Random.Range(0, players.Length);
        }
        // The master client forwards the chosen powerup and partner index, so other peers apply
        // the same effect instead of rolling their own.
        if (NetworkManager.instance && PhotonNetwork.isMasterClient)
        {
            gameManager.photonView.RPC("GetAPowerup", PhotonTargets.Others, playerNum, (int)currentPowerup, tempRandom);
        }

        // A caller delay is waited here, before the icon, and the standard powerupSeconds wait
        // below is then skipped.
        if(newDelay != 0)
        {
            yield return new WaitForSeconds(newDelay);
        }

        if (controllerNum != -1 && players[controllerNum])
        {
            // Shake controls shows its icon even when notFromBox is set, and that icon lasts as
            // long as the scramble.
            if(!noIcon || currentPowerup == PowerupTypes.shakeControls)
            {

                Transform playerT = players[controllerNum].transform;

                GameObject imgIcon = Instantiate(imgObject, playerT.position + new Vector3(0, 3, -5.5f), Quaternion.identity);
                // powerupTextures is indexed by the enum value, so its order must follow
                // PowerupTypes.
                imgIcon.GetComponent<TextureFastSwitch>().textures[0] = powerupTextures[(int)currentPowerup];
                imgIcon.GetComponent<TextureFastSwitch>().textures[1] = powerupTextures[(int)currentPowerup];
                // Signed angle between world up and the ground normal, with the sign taken from
                // the cross product's direction along z. On flat ground the normal is up and the
                // angle is 0, so the icon stays upright; on a slope it is turned around the player
                // to stand along the normal.
                float upDir = -Vector3.Angle(Vector3.up, playerControllers[controllerNum].getGroundNorm()) * Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, playerControllers[controllerNum].getGroundNorm())));
                imgIcon.transform.RotateAround(playerT.position, Vector3.forward, upDir);

                // Parenting makes the icon follow the player.
                imgIcon.transform.parent = playerT;

                SoundManager.Play("Powerup/GetPowerup", false, -0.1f);

                if(currentPowerup == PowerupTypes.shakeControls)
                {
                    imgIcon.GetComponent<Suicide>().seconds = shakeControllsSeconds;
                    SpriteFlicker sf = imgIcon.GetComponent<SpriteFlicker>();
                    sf.enabled = true;
                    // Flicker starts six flicker periods before the icon's time ends; with 5
                    // seconds and a flickerTime of 0.25 it starts at 3.5.
                    sf.startAfter = shakeControllsSeconds - sf.flickerTime * 6;
                }
            }
            
        }

        if (newDelay == 0) //if a delay has happened, no need to delay again.
        {
            yield return new WaitForSeconds(powerupSeconds);
        }


        //effects of certain powerups
        switch (currentPowerup)
        {
            // Each effect starts a PowerupStop with the same player number and type. The stop
            // finds the players again by number after its wait.
            case PowerupTypes.speedBoost:
                if(controllerNum != -1 && players[controllerNum])
                {
                    // Doubled here and halved by PowerupStop, so overlapping boosts multiply and
                    // divide in pairs and return to the base speed.
                    playerControllers[controllerNum].maxWalk *= 2;
                    SoundManager.Play("Powerup/SuperSpeed", false, -0.1f);
                    StartCoroutine(PowerupStop(playerNum, currentPowerup, speedBoostSeconds));
                }
                break;

            case PowerupTypes.superPunch:
                // A player already holding a super punch gets no second one, but PowerupStop is
                // started either way. The first stop to fire clears the flag and ends the punch.
                if (controllerNum != -1 && players[controllerNum] && !extraPunch[playerNum])
                {
                    SoundManager.Play("Powerup/GetSuperPunch", false, -0.1f);
                    extraPunch[playerNum] = true;
                    // Waits while the sprite is hidden, for example during a lightning stun,
                    // polling every 0.05 seconds. It stops waiting if the player is gone or a
                    // level transition starts.
                    while (playerControllers[controllerNum] && !playerControllers[controllerNum].sprite.enabled && !LevelTransition.instance)
                    {
                        yield return new WaitForSeconds(0.05f);
                    }
                    if (playerControllers[controllerNum] && playerControllers[controllerNum].sprite)
                    {
                        playerControllers[controllerNum].sprite.GetComponent<AnimationSetter>().SuperPunch(true);
                    }
                }
                StartCoroutine(PowerupStop(playerNum, currentPowerup, superPunchSeconds));
                break;

            case PowerupTypes.lightning:
                SoundManager.Play("Powerup/LightningStrike", false, 1);
                // Every other player still present is stunned for lightningSeconds and has its
                // sprite hidden; PowerupStop shows the sprites again.
                for (int i=0; i < players.Length; i++)
                {
                    if (i != controllerNum && players[i])
                    {
                        Transform playerT = players[i].transform;


                        playerControllers[i].Hit(lightningSeconds, Vector2.zero, -2, false, false);
                        playerControllers[i].sprite.enabled = false;



                        GameObject shockParticles = Instantiate(shockParticlesObject, playerT.position + new Vector3(0, 0, -9), Quaternion.identity);
                        GameObject lightningDrop = Instantiate(lightningObject, playerT.position + new Vector3(0, 14.75f, -8), Quaternion.identity);
                        // The electrified overlay picks one of two prefabs from the player's
                        // costume and faces the player's up direction.
                        GameObject elec = Instantiate(GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerControllers[i].playerNum).femaleSkeleton ? electrifiedValObject : electrifiedHueObject, playerT.position + new Vector3(0.15f, 0.15f, -5.5f), Quaternion.LookRotation(Vector3.forward, playerControllers[i].GetUpDir()));

                        shockParticles.transform.Rotate(Vector3.right, 270);
                        lightningDrop.transform.Rotate(Vector3.forward, 180);
                        elec.transform.parent = playerT;
                        shockParticles.transform.parent = playerT;

                        // Forces the overlay to -2.5 on x and y unless x is already 2.5. The next
                        // step negates x for a player looking right, turning -2.5 into 2.5 and
                        // shifting the overlay 0.3 left.
                        if (elec.transform.localScale.x != 2.5f)
                        {
                            elec.transform.localScale = new Vector3(-2.5f, -2.5f, 0.5f);
                        }
                        if (playerControllers[i].IsLookingRight())
                        {
                            elec.transform.localScale += new Vector3(-elec.transform.localScale.x * 2, 0, 0);
                            elec.transform.position += new Vector3(-0.3f, 0, 0);
                        }

                        elec.AddComponent<Suicide>().seconds = lightningSeconds;
                        lightningDrop.AddComponent<Suicide>().seconds = 0.3f;
                        // Only players controlled on this machine count the stat.
                        if(NetworkManager.playersIControl[playerControllers[i].playerNum])
                            StatTracker.ModStat("numLightning", 1);
                    }
                }
                StartCoroutine(PowerupStop(playerNum, currentPowerup, lightningSeconds));
                // Two 0.1-second white flashes with a 0.1-second gap. They run after the stop
                // coroutine has started, so they do not delay the end of the effect.
                GameObject whiteScreen = Instantiate(whiteScreenObject, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -7.5f), Quaternion.identity);
                yield return new WaitForSeconds(0.1f);
                Destroy(whiteScreen);
                yield return new WaitForSeconds(0.1f);
                whiteScreen = Instantiate(whiteScreenObject, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -7.5f), Quaternion.identity);
                yield return new WaitForSeconds(0.1f);
                Destroy(whiteScreen);
                break;

            case PowerupTypes.timeSlow:
                // Update ramps timeScale down from here. PowerupStop sets the reverse flag after
                // timeFreezeSeconds, which pass in scaled time and so last longer in real time.
                activateVignette = true;

                StartCoroutine(PowerupStop(playerNum, currentPowerup, timeFreezeSeconds));

                yield return new WaitForSeconds(0.5f);

                GameObject particles = Instantiate(timeSlowParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
		// The particles follow the camera only when time scaling is not held.
		if(!stopTimeScaling)
		{
        	        particles.transform.parent = Camera.main.transform;
		}
                break;

            case PowerupTypes.placeSwap:
                // Players are fetched again and sorted by ascending playerNum, so the shared
                // tempRandom index names the same partner whatever order FindGameObjectsWithTag
                // returns.
                players = GameObject.FindGameObjectsWithTag("Player");

                for (int i = 0; i < players.Length; i++)
                {
                    int playerNumI = players[i].GetComponent<MovementController>().playerNum;
                    for (int j = 0; j < i; j++)
                    {
                        int playerNumJ = players[j].GetComponent<MovementController>().playerNum;
                        if (playerNumI < playerNumJ)
                        {
                            GameObject temp =players[i];
                            players[i] = players[j];
                            players[j] = temp;
                        }

                    }
                }


                // Needs a partner and time scaling not held. NoMoreTimeScale blocks other time
                // effects, and a timeScale of 0.01 nearly freezes play during the swap.
                if (players.Length > 1 && !stopTimeScaling)
                {
                    GameObject player1 = null;
                    GameObject player2 = null;
		    NoMoreTimeScale();
                    Time.timeScale = 0.01f;
                    if (players.Length < 1)
                    {
                        Time.timeScale = 1;
                        usingSwitch1 = -1;
                        usingSwitch2 = -1;
                    }
                    else
                    {
                        // A fallback index past the end of the new list is clamped to the last
                        // player.
                        if (tempRandom >= players.Length)
                        {
                            tempRandom = players.Length - 1;
                        }
                        for (int i = 0; i < players.Length; i++)
                        {
                            if (players[i] && players[i].GetComponent<MovementController>() && players[i].GetComponent<MovementController>().playerNum == playerNum)
                            {
                                player1 = players[i];
                                player2 = player1;
                                // Starting at tempRandom, the walk moves forward with wraparound
                                // until it finds a player other than the picker. With sorted
                                // players 1, 2, 3, picker 2 and tempRandom 1, players[1] is the
                                // picker, so the walk moves to index 2 and picks player 3.
                                while (player1 && player2 && player2 == player1)
                                {
                                    player2 = players[tempRandom];
                                    tempRandom++;
                                    if (tempRandom == players.Length)
                                    {
                                        tempRandom = 0;
                                    }
                                }
                            }
                        }
                        if (!player1 || !player2)
                        {
                            //this is checked again below but still.
                            Time.timeScale = 1;
			    BackToTimeScale();
                        }
                        else
                        {
                            // Marks both players as switching, so IsSwitching reports them for the
                            // whole swap.
                            usingSwitch1 = player1.GetComponent<MovementController>().playerNum;
                            usingSwitch2 = player2.GetComponent<MovementController>().playerNum;
                            

                            Vector3 pos1 = player1.transform.position;
                            Vector3 pos2 = player2.transform.position;

                            Vector3 pdir1 = pos2 - pos1;
                            Vector3 pdir2 = pos1 - pos2;
                            // pdir1 minus pdir2 is twice pos2 minus pos1, so distance is double
                            // the players' separation.
                            float distance = Vector3.Distance(pdir1, pdir2);

                            GameObject particles1 = Instantiate(switchParticleObject, player1.transform.position + new Vector3(0, 0, -5), Quaternion.identity);
                            GameObject particles2 = Instantiate(switchParticleObject, player2.transform.position + new Vector3(0, 0, -5), Quaternion.identity);

                            particles1.GetComponent<ParticleSystem>().Stop();
                            particles2.GetComponent<ParticleSystem>().Stop();

                            particles1.transform.localRotation = Quaternion.FromToRotation(Vector3.down, pdir1);
                            particles2.transform.localRotation = Quaternion.FromToRotation(Vector3.down, pdir2);

                            particles1.transform.Rotate(Vector3.left, 270);
                            particles2.transform.Rotate(Vector3.left, 270);

                            particles1.GetComponent<ParticleSystem>().startColor = player1.GetComponent<MovementController>().playerColor;
                            particles2.GetComponent<ParticleSystem>().startColor = player2.GetComponent<MovementController>().playerColor;

                            // Particle speed grows faster than linearly with distance. Players 5
                            // apart give a distance of 10 and a speed of 10 × 7 = 70; players
                            // under 3.5 apart give a distance under 7 and a near-zero speed.
                            particles1.GetComponent<ParticleSystem>().startSpeed = distance * (6 + distance / 10);
                            particles2.GetComponent<ParticleSystem>().startSpeed = distance * (6 + distance / 10);

                            if (distance < 7)
                            {
                                particles1.GetComponent<ParticleSystem>().startSpeed = 0.01f;
                                particles2.GetComponent<ParticleSystem>().startSpeed = 0.01f;
                            }

                            // Degrees-to-radians factor: startRotation takes radians while
                            // Vector3.Angle returns degrees.
                            float deg2Rad = 0.0174532924f;
                            // Same signed-angle method as the icon, applied to the direction
                            // toward the other player, so each burst faces its partner.
                            particles1.GetComponent<ParticleSystem>().startRotation = Vector3.Angle(Vector3.up, pdir1) * Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, pdir1))) * deg2Rad;
                            particles2.GetComponent<ParticleSystem>().startRotation = Vector3.Angle(Vector3.up, pdir2) * Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, pdir2))) * deg2Rad;



                            particles1.GetComponent<ParticleSystem>().Play();
                            particles2.GetComponent<ParticleSystem>().Play();

                            // The swap runs in four quarter steps of placeSwapSeconds; because
                            // timeScale is 0.01, each step lasts 100 times longer in real time.
                            // After every step the swap aborts if either player is gone, restoring
                            // time, clearing the switch ids and removing the particles.
                            yield return new WaitForSeconds(placeSwapSeconds / 4);

                            if (!player1 || !player2)
                            {
                                Time.timeScale = 1;
                                usingSwitch1 = -1;
                                usingSwitch2 = -1;
                                Destroy(particles1);
                                Destroy(particles2);

				BackToTimeScale();
                            }
                            else
                            {
                                SoundManager.Play("Powerup/Swapper", false, 1);

                                yield return new WaitForSeconds(placeSwapSeconds / 4);

                                if (!player1 || !player2)
                                {
                                    Time.timeScale = 1;
                                    usingSwitch1 = -1;
                                    usingSwitch2 = -1;
                                    Destroy(particles1);
                                    Destroy(particles2);
				    
				    BackToTimeScale();
                                }
                                else {
                                    SoundManager.Play("Powerup/Swapper", false, 1);

                                    yield return new WaitForSeconds(placeSwapSeconds / 4);

                                    if (!player1 || !player2)
                                    {
                                        Time.timeScale = 1;
                                        usingSwitch1 = -1;
                                        usingSwitch2 = -1;
                                        Destroy(particles1);
                                        Destroy(particles2);




					BackToTimeScale();
                                    }
                                    else {
                                        // Positions are exchanged after the third step, using the
                                        // positions captured before the waits.
                                        player1.transform.position = pos2;
                                        player2.transform.position = pos1;
                                        yield return new WaitForSeconds(placeSwapSeconds / 4);

                                        if (!player1 || !player2)
                                        {
                                            Time.timeScale = 1;
                                            usingSwitch1 = -1;
                                            usingSwitch2 = -1;
                                            Destroy(particles1);
                                            Destroy(particles2);




					    BackToTimeScale();
                                        }
                                        else
					{
		                                usingSwitch1 = -1;
		                                usingSwitch2 = -1;
		                                Destroy(particles1);
		                                Destroy(particles2);

	 	                               // Time is restored only when no LevelTransition exists;
	 	                               // BackToTimeScale applies the same test to the hold.
	 	                               if (!FindObjectOfType<LevelTransition>())
		                               {
		                                    Time.timeScale = 1;
		                               }

					       BackToTimeScale();

		                                // Counted only when this machine controls the picker.
		                                if (NetworkManager.playersIControl[playerNum])
		                                {
		                                    StatTracker.ModStat("numSwapper", 1);
		                                }
					}
                                    }
                                }
                            }
                        }
                    }
                }
                break;

            case PowerupTypes.grayScale:
                SoundManager.Play("Powerup/Monochrome", false, 1);
                // The screen particles appear only for a box pickup; the grayscale itself always
                // applies.
                if(!noIcon)
                {
                    GameObject particlesGrey = Instantiate(grayScaleParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);
                    particlesGrey.transform.parent = Camera.main.transform;
                }


                yield return new WaitForSeconds(0.5f);

                // Enabled after half a second; PowerupStop turns it off together with the camera's
                // AudioHighPassFilter.
                Camera.main.GetComponent<QuickGreyscale>().enabled = true;

                StartCoroutine(PowerupStop(playerNum, currentPowerup, grayscaleSeconds));
                break;

            case PowerupTypes.mimicry:
                SoundManager.Play("Powerup/Mimicry", false, 1);
                GameObject particlesMimicry = Instantiate(mimicryParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);

                particlesMimicry.transform.parent = Camera.main.transform;
                              

                yield return new WaitForSeconds(0.5f);

                




                    for (int i = 0; i < players.Length; i++)
                    {
                        if (i != controllerNum && players[i])
                        {
                            // Each other player mimics the picker's number while keeping its own
                            // super punch state. PowerupStop calls Mimic with each player's own
                            // number to restore them.
                            playerControllers[i].Mimic(playerNum, extraPunch[playerControllers[i].playerNum]);
                        }
                    }
                

                StartCoroutine(PowerupStop(playerNum, currentPowerup, mimicrySeconds));
                if (NetworkManager.playersIControl[playerNum])
                {
                    StatTracker.ModStat("numMimicry", 1);
                }
                break;

            case PowerupTypes.shakeControls:
                if (controllerNum != -1 && players[controllerNum])
                {
                    SoundManager.Play("Colourmaster/ControllerScramble", false, -0.1f);
                    players[controllerNum].GetComponent<PlayerInput>().ShakeControls();
                }
                

                StartCoroutine(PowerupStop(playerNum, currentPowerup, shakeControllsSeconds));
                break;

            case PowerupTypes.cameraInverse:

                // Skipped while a flip is already active or time scaling is held, so flips do not
                // stack.
                if (!inversed && !stopTimeScaling)
                {
                    GameObject particlesInverse = Instantiate(cameraInverseParticleObject, Camera.main.transform.position + new Vector3(0, 0, 1), Quaternion.identity);

                    particlesInverse.transform.parent = Camera.main.transform;


                    yield return new WaitForSeconds(0.8f);
		    if (!stopTimeScaling)
		    {
	                    // Nearly freezes time so the flip in Update runs while play is paused. The
	                    // following wait of 0.005 scaled seconds then lasts about half a real
	                    // second.
	                    Time.timeScale = 0.01f;
		    }
                    yield return new WaitForSeconds(0.005f);

                    for (int i = 0; i < players.Length; i++)
                    {
                        if (players[i])
                        {
                            // Every player's controls are scrambled while the view is flipped;
                            // PowerupStop restores them.
                            players[i].GetComponent<PlayerInput>().ShakeControls();
                        }
                    }

                    SoundManager.Play("Powerup/InvertCamera", false, 1);

                    StartCoroutine(PowerupStop(playerNum, currentPowerup, cameraInverseSeconds));
                    // Starts the flip in Update, which sets timeScale back to 1 when it finishes.
                    activateInverse = true;
                    inversed = true;
                }

                break;
        }

    }


    //stops the powerups after the wait time.
    IEnumerator PowerupStop(int playerNum, PowerupTypes currentPowerup, float waitTime)
    {
        //seconds until powerup disappears
        yield return new WaitForSeconds(waitTime);

        //utiltiy values
        int controllerNum = -1;

        //array of all players
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // Players are looked up again after the wait because some may have left meanwhile;
        // controllerNum stays -1 if the picker is gone.
        MovementController[] playerControllers = new MovementController[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            playerControllers[i] = players[i].GetComponent<MovementController>();
            if (playerControllers[i].playerNum == playerNum)
            {
                controllerNum = i;
            }
        }


        //stopping effects of certain powerups
        switch (currentPowerup)
        {

            case PowerupTypes.speedBoost:
                if (controllerNum != -1 && playerControllers[controllerNum])
                {
                    // Undoes the doubling from the speedBoost effect.
                    playerControllers[controllerNum].maxWalk /= 2;
                }
                break;

            case PowerupTypes.superPunch:
                if (controllerNum != -1 && players[controllerNum] && extraPunch[playerNum])
                {
                    // Turns off the punch look on every enabled mesh renderer under the player
                    // that has an AnimationSetter, then clears the flag.
                    MeshRenderer[] meshRenders = players[controllerNum].GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer mr in meshRenders)
                    {
                        if (mr.enabled)
                        {
                            if(mr.GetComponent<AnimationSetter>()) mr.GetComponent<AnimationSetter>().SuperPunch(false);
                        }
                    }
                    extraPunch[playerNum] = false;
                }
                break;

            case PowerupTypes.lightning:
                for (int i = 0; i < players.Length; i++)
                {
                    // Shows every other player's sprite again and drops any super punch look that
                    // no active super punch backs.
                    if (i != controllerNum && playerControllers[i] && playerControllers[i].sprite)
                    {
                        playerControllers[i].sprite.enabled = true;
                        if(playerControllers[i].sprite.GetComponent<AnimationSetter>().hasSuperPunch && !extraPunch[playerControllers[i].playerNum]) playerControllers[i].sprite.GetComponent<AnimationSetter>().SuperPunch(false);
                    }
                }
                break;

            case PowerupTypes.timeSlow:
                // Starts the speed-up ramp only if time is still slowed and not held; while a
                // place swap holds time, no ramp starts here.
                if (!stopTimeScaling && Time.timeScale != 1)
                {
                    disactivateVignette = true;
                }
                break;

            case PowerupTypes.grayScale:
                Camera.main.GetComponent<QuickGreyscale>().enabled = false;
                Camera.main.GetComponent<AudioHighPassFilter>().enabled = false;
                break;

            case PowerupTypes.mimicry:
                for (int i = 0; i < players.Length; i++)
                {
                    if (i != controllerNum && playerControllers[i])
                    {
                        // Mimicking their own number returns each other player to normal.
                        playerControllers[i].Mimic(playerControllers[i].playerNum, extraPunch[playerControllers[i].playerNum]);
                    }
                }

                break;

            case PowerupTypes.shakeControls:
                if (controllerNum != -1 && players[controllerNum])
                {
                    players[controllerNum].GetComponent<PlayerInput>().NormalControls();
                }
                break;

            case PowerupTypes.cameraInverse:
		// Slows time again so the flip back in Update runs with play paused; Update restores a
		// timeScale of 1 when done.
		if(!stopTimeScaling)
		{
	                Time.timeScale = 0.01f;
		}
                yield return new WaitForSeconds(0.005f);
                for (int i = 0; i < players.Length; i++)
                {
                    if (players[i])
                    {
                        players[i].GetComponent<PlayerInput>().NormalControls();
                    }
                }
                disactivateInverse = true;
                inversed = false;
                break;
        }

        yield return new WaitForSeconds(5);
    }
    /// <summary>
    /// True while the player is one of the two in a running place swap.
    /// </summary>
    public bool IsSwitching(int playerNumber)
    {
        if(usingSwitch1 == playerNumber || usingSwitch2 == playerNumber)
        {
            return true;
        }
        return false;
    }

    public void NoMoreTimeScale()
    {
        // Holds time scaling until BackToTimeScale releases it.
        stopTimeScaling = true;
    }

    public void BackToTimeScale()
    {
	// Releases the hold only when no LevelTransition exists, so a transition keeps time scaling
	// held.
	if(!FindObjectOfType<LevelTransition>())
	{
        	stopTimeScaling = false;
	}
    }

    /// <summary>
    /// True while the camera is flipped or flipping.
    /// </summary>
    public bool Inversed()
    {
        return inversed;
    }
}
