/*
 * Handles a pickup box that hands a powerup to a player, hides itself and reappears after a timer.
 * TakeAPowerup hides the box locally and, on the master client or offline, grants the powerup and
 * starts a respawn timer; Update counts that timer down and calls Respawn. Hide and Respawn are
 * RPCs that the master relays to the other clients.
 */
using UnityEngine;

public class PowerupBox : MonoBehaviour {
    public PowerupTypes specificPowerup = PowerupTypes.nothing;
    public bool onContact = false;
    public ParticleSystem[] myParticles;
    public float respawnTimer = 0f;

    public bool punchable = true;
    public bool solid = true;

    float controlTimer = 0f;
    GameManager gameManager;
    PowerupsController powerupsController;
    Renderer myRenderer;
    Collider myCollider;

    void Start () {
        myRenderer = GetComponent<Renderer>();
        myCollider = GetComponent<Collider>();

        powerupsController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
        if (solid) {
            myCollider.isTrigger = false;
        }
        gameManager = GameManager.instance;
        // In these modes the whole parent object is removed at start, so the box never appears.
        if (gameManager.IsItCMaster() || (gameManager.powerupPackage == PowerupPackageTypes.pureSkill && !powerupsController.dontRemovePowerups)) {
            Destroy(transform.parent.gameObject);
        }
    }

    void Update () {
        if (controlTimer > 0f) {
            controlTimer -= Time.deltaTime;
        }

        // Runs on the frame after the countdown below passes zero; e.g. a 10 s timer respawns on
        // the first frame after it goes negative. While _NetworkManager exists, clients other than
        // the master set no timer and wait for the master's Respawn RPC.
        if (respawnTimer < 0f) {
            Respawn();
        }
        if (respawnTimer > 0f) {
            respawnTimer -= Time.deltaTime;
        }
    }

    public void TakeAPowerup (int playerNum) {
        // controlTimer blocks repeat pickups for 2 s.
        if (controlTimer <= 0f) {
            if (NetworkManager.playersIControl[playerNum]) {
                StatTracker.ModStat("numPowerup", 1);
            }
            gameManager.playerStats[playerNum].numPowerup++;
            controlTimer = 2f;

            myRenderer.enabled = false;
            myCollider.enabled = false;

            for (int i = 0; i < myParticles.Length; ++i) {
                myParticles[i].maxParticles = 0;
            }

            if (PhotonNetwork.isMasterClient || GameObject.Find("_NetworkManager") == null) {
                powerupsController.GetAPowerup(playerNum, specificPowerup, 0f, false, -1);
            }
            if (PhotonNetwork.isMasterClient || GameObject.Find("_NetworkManager") == null) {
                if (gameManager.gameMode == 2 || gameManager.gameMode == 3) {
                    // In modes 2 and 3 the timer goes to a box chosen by GetAFreePowerup, so this
                    // box stays hidden unless that call returns it.
                    powerupsController.GetAFreePowerup().respawnTimer = powerupsController.respawnSeconds;
                }
                else {
                    respawnTimer = powerupsController.respawnSeconds;
                }
            }
        }
    }

    void OnTriggerEnter (Collider other) {
        if (onContact && other.gameObject.tag == "Player") {
            TakeAPowerup(other.GetComponent<MovementController>().playerNum);
        }
    }

    [PunRPC]
    public void Hide () {
        // Components are fetched here in case the RPC arrives before Start has cached them.
        if (!myRenderer) {
            myRenderer = GetComponent<Renderer>();
        }
        myRenderer.enabled = false;

        if (!myCollider) {
            myCollider = GetComponent<Collider>();
        }
        myCollider.enabled = false;

        for (int i = 0; i < myParticles.Length; ++i) {
            myParticles[i].maxParticles = 0;
        }
        if (PhotonNetwork.isMasterClient) {
            PhotonView.Get(this).RPC("Hide", PhotonTargets.Others);
        }
    }

    [PunRPC]
    public void Respawn () {
        respawnTimer = 0f;

        myRenderer.enabled = true;

        myCollider.enabled = true;

        for (int i = 0; i < myParticles.Length; ++i) {
            myParticles[i].maxParticles = 2;
        }
        if (PhotonNetwork.isMasterClient) {
            PhotonView.Get(this).RPC("Respawn", PhotonTargets.Others);
        }
    }
}
