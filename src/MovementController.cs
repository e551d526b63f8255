/*
 * Drives one player character moving in the x/y plane with a rotatable up direction, with Photon
 * networking deciding which copy simulates it. The owner or offline copy runs physics in
 * FixedUpdate: the ground probe, boosts, speed caps, idle friction and jump damping. It also runs
 * timers, stats, the invulnerability blink and facing in Update, while copies owned by another
 * client only mirror timers and grounding in UpdateRemote. Velocities are handled in a frame
 * turned to upDir: RelVel maps world to relative and RelToWorld maps back, so the same walking,
 * jumping and boosting code works on floors, walls and ceilings. Input and events enter through
 * public methods such as move, jump, boost, Punch, Taunt, Hit, Freeze and SetUp, and Punch, Hit,
 * Taunt, Kill, SuperPunch and SyncPlayerNum relay themselves to other clients as RPCs. Shared
 * flags such as isGrounded, isBoosting, attackTimer, waitForGrounded and upDir gate one another
 * across all of these methods.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Most owner checks below use the same test: NetworkManager.instance being null (offline) or
/// photonView.isMine means this copy simulates input and physics; otherwise it is a remote copy
/// kept in step by UpdateRemote and incoming RPCs.
/// </summary>
public class MovementController : Photon.MonoBehaviour {

    //temp variables
    private Vector3 initScale;
    GameManager gameManager;
    CostumesManager costumesManager;

    //grounded checking variables
    private Vector3 groundNorm = Vector3.up;
    /// <summary>
    /// Current up direction in world space. Every relative velocity and the body's rotation derive
    /// from it, and it returns to Vector3.up once upDirReset runs out.
    /// </summary>
    private Vector3 upDir = Vector3.up;
    /// <summary>
    /// Up direction last requested through SetUp; while upDir differs from it the player is
    /// mid-rotation, and move and jump do nothing.
    /// </summary>
    private Vector3 tarUpDir = Vector3.up;
    /// <summary>
    /// Last up direction that SetUp fully reached; Freeze puts upDir back to it when a freeze lands
    /// mid-rotation.
    /// </summary>
    private Vector3 lastUpDir = Vector3.up;
    /// <summary>
    /// True when the costume uses the female skeleton, so ValSprite is the active sprite; passed to
    /// SoundManager to pick voice and taunt sounds.
    /// </summary>
    private bool isVal = false;
    private bool isJumping = false;
    private bool holdJump = false;
    /// <summary>
    /// Double jump still available: refilled on landing when doubleJump is set, and by ResetJumps
    /// and Bounce; spent by the second jump.
    /// </summary>
    private bool jumpRemaining = false;
    /// <summary>
    /// Coyote-time window: set to jumpForgive on the first airborne step after standing and counted
    /// down in FixedUpdate, so jump still treats the player as grounded while it is positive.
    /// </summary>
    private float jumpBuffer = 0.0f;
    /// <summary>
    /// Short lockout of 0.02 s after a ground jump, during which the double-jump branch of jump is
    /// refused.
    /// </summary>
    private float doubleJumpBuffer = 0.0f;
    private float slideBuffer = 0.0f;
    /// <summary>
    /// Largest rise above lastGroundedPosition seen while grounded; reported as the jumpDist stat
    /// and zeroed on each jump and on each airborne probe.
    /// </summary>
    private float maxJumpedHeight;
    /// <summary>
    /// Absolute input magnitude from setMoving; zero means idle, which turns on the ground and air
    /// friction passes in FixedUpdate.
    /// </summary>
    private float isMoving;
    /// <summary>
    /// maxWalk as configured at Start; any later difference is treated as a speed power-up, which
    /// blocks Punch and sets the superSpeed animator flag.
    /// </summary>
    private float startMaxWalk;
    private float tempMaxWalk;
    /// <summary>
    /// Seconds left before a non-default upDir is returned to world up; SetUp refreshes it to 0.1
    /// whenever a direction other than Vector3.up is requested.
    /// </summary>
    private float upDirReset;
    /// <summary>
    /// Position where the player last stood; recorded by jump and CheckGrounded, and god mode
    /// returns a fallen player here.
    /// </summary>
    private Vector3 lastGroundedPosition;
    private Vector3 lastLocation;
    private bool lookingRight = true;

    /// <summary>
    /// Countdown started by SetForce; when it runs out while not jumping, ResetJumps restores the
    /// double jump and clears the attack cooldown.
    /// </summary>
    public float forceTime;

    //player state variables
    private float flyingTime = 0;
    private float stunTimer = 0;
    /// <summary>
    /// Code of the hit behind the current stun; CheckStunCode compares each new hit's code with it
    /// to decide whether the hit may override invulnerability. Lightning stuns store -2.
    /// </summary>
    private int stunCode = 0;
    private float tauntTimer = 0;
    /// <summary>
    /// Interval timer for the invulnerability blink; each time it reaches zero the sprite's z depth
    /// is toggled and it restarts at 0.02 s.
    /// </summary>
    private float immuneTimer = 0;
    /// <summary>
    /// Seconds of invulnerability left; IsInvuln is true while it is positive, and stun sets it to
    /// stun time plus invulnTime.
    /// </summary>
    private float invulnTimer = 0;
    private bool isStunned;
    private bool isTaunting;
    private AudioSource tauntSound = null;
    private float stasisTimer = 0;
    /// <summary>
    /// When set, a fall passed to Kill launches the player back with bounceForce instead of
    /// killing; cleared when bounceTimer runs out unless the god cheat is on.
    /// </summary>
    private bool bounce;
    private Vector3 bounceForce = new Vector3(5, 50, 0);
    /// <summary>
    /// Seconds until bounce is cleared; Kill restarts it at 1 after each bounce.
    /// </summary>
    private float bounceTimer = 1;
    /// <summary>
    /// Attack cooldown in seconds. While positive, jump, boost, Taunt and Punch are refused, and
    /// Update only counts it down once no punch object exists and waitForGrounded is false.
    /// </summary>
    private float attackTimer = 0;
    private GameObject currPunch;
    /// <summary>
    /// Post-attack landing lock. While set with no punch alive, walk and fall speeds use the
    /// cooldown caps; the attack and stun timers pause whenever it is set; Update clears it once
    /// the player is grounded.
    /// </summary>
    private bool waitForGrounded;
    /// <summary>
    /// Launch-pad state set by LaunchPad; blocks move, jump and boost and skips the friction passes
    /// until stasisTimer runs out.
    /// </summary>
    private bool isInStasis;

    //javelin alternate attack
    private float javelinPower;
    private float minJavelinPower;
    private float maxJavelinPower;
    private float javelinTimeForMax;
    private float javelinCounter;

    //death variables
    private bool dying;

    //gui-informn variables/
    private GUIStyle guiStyle;

    //boost rendering variables
    private bool hasBoost;
    private GameObject preBoost;
    private bool isGrounded = false;
    /// <summary>
    /// True when the ground probe reached something but grounding was refused, unless jumping or
    /// the hit is tagged Breakable; GetGrounded reports this as grounded.
    /// </summary>
    private bool isCloseToGrounded = false;
    private bool isBoosting = false;
    /// <summary>
    /// Boost direction in the upDir-relative frame, x along the surface and y along up; its larger
    /// component picks the horizontal or vertical boost path in FixedUpdate.
    /// </summary>
    private Vector3 boostDir = Vector3.zero;
    private GameObject currBoost;
    /// <summary>
    /// Full length of the current boost, used with the remaining boostTime to compute progress for
    /// the speed ramp.
    /// </summary>
    private float initBoostTime;

    //enemy player-knockback variables
    private bool isBounced;

    //out of screen cursor tracking variables
    private bool outOfScreen;
    private GameObject cursor;

    //frozen variables
    private bool isFrozen;
    /// <summary>
    /// Seconds left frozen; -1 means frozen until Unfreeze is called.
    /// </summary>
    private float frozenTimer = -1;

    /// <summary>
    /// Velocity to restore on Unfreeze. Freeze only captures the current velocity while this is
    /// still zero, so knockback stored by Hit survives a hit-stop freeze in either call order.
    /// </summary>
    private Vector2 frozenVel = Vector2.zero;

    //animations less error prone
    SkeletonAnimation myAnimation;
    /// <summary>
    /// Set at the end of Start; before that, SyncPlayerNum leaves playerNum and the costume
    /// untouched.
    /// </summary>
    bool costumeInitialized = false;
    Animator animController;
    private MeshRenderer savedSprite;

    //Collider layer
    private LayerMask mask;

    //text-based variables
    string costumeCode = "";

    //cheat-based variables
    private bool godMode;

    //game variables
    public bool rotateInputWithUp = false;
    /// <summary>
    /// Fraction of the boost spent ramping speed in at the start and out at the end; 0 disables the
    /// ramp, and FixedUpdate clamps it to 0..0.5.
    /// </summary>
    public float boostSmooth;
    public float jumpStrength = 5f;
    public float walkSpeed = 1;
    /// <summary>
    /// Cap on speed along the surface, applied by move and when a boost stops.
    /// </summary>
    public float maxWalk = 1;
    /// <summary>
    /// Tighter walk cap used while waitForGrounded is set and no punch exists.
    /// </summary>
    public float maxCooldownWalk = 1;
    public float maxFall = 1;
    public float maxCooldownFall = 0.5f;
    public float boostSpeed = 10;
    public float verticalBoostModifier = 0.5f;
    public bool useBoost = true;
    public float boostTime = 0.5f;
    /// <summary>
    /// Forced to -1 at Start when useBoost is off.
    /// </summary>
    public float boostRecharge = -1;
    public float airControl = 0.8f;
    public float jumpDampen = 1f;
    /// <summary>
    /// Length in seconds of the jumpBuffer and slideBuffer windows that start each time the player
    /// leaves the ground without jumping.
    /// </summary>
    public float jumpForgive = 0.1f;
    public float punchCooldown = 2;
    public bool doubleJump = true;
    public float doubleJumpMod = 1.1f;
    public bool airFriction = true;
    /// <summary>
    /// Multiplies world x speed when a ground jump starts and the walk cap while airborne.
    /// </summary>
    public float airSpeedMod = 1f;
    public float invulnTime = 1.5f;

    /// <summary>
    /// Hits left before Hit kills the player; only positive values count down, so the default -1
    /// never reaches a kill this way.
    /// </summary>
    public int health = -1;

    public GameObject punchObj;
    public GameObject ghost;
    public GameObject landingParticles;
    public GameObject runningParticles;
    public GameObject boostParticles;
    public GameObject deathParticles1;
    public GameObject deathParticles2;
    public GameObject outOfScreenCursor;
    public GameObject javelinObj;

    /// <summary>
    /// Index into the per-player tables of GameManager, CostumesManager and NetworkManager; remote
    /// copies take it from instantiation data or from SyncPlayerNum.
    /// </summary>
    public int playerNum;

    public Color playerColor;
    public MeshRenderer sprite;
    public Collider collider;

    public bool slippyMan;
    public bool strongMan;

    public Vector3 lastVelocity = Vector3.zero;

    //which character objects the player is currently ignoring
    Collider[] ignoredColliders = new Collider[4];

    //rigidbody
    Rigidbody myRigidbody;

    /// <summary>
    /// Remote copies read their player number from the first instantiation argument before Start
    /// runs, so Start picks the right skeleton and costume for them.
    /// </summary>
    void Awake()
    {
        if (NetworkManager.instance != null && !photonView.isMine && photonView.instantiationData != null)
        {
            playerNum = (int)photonView.instantiationData[0];
        }
    }

    void Start()
    {
        // The owner announces its player number as a buffered RPC, so clients that join later
        // still receive it.
        if(NetworkManager.instance && photonView.isMine)
        {
            photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, playerNum, false);
        }
        myRigidbody = GetComponent<Rigidbody>();

        initScale = sprite.transform.localScale;

        //initialize basic movement variables
        isGrounded = true;
        // Without boost, hasBoost starts false, so boost is refused.
        if (useBoost)
        {
            hasBoost = true;
        }
        else
        {
            hasBoost = false;
            boostRecharge = -1;
        }
        // initBoostTime and startMaxWalk snapshot the configured values before boosts or power-ups
        // change them.
        initBoostTime = boostTime;
        startMaxWalk = maxWalk;

        gameManager = GameManager.instance.GetComponent(typeof(GameManager)) as GameManager;

        // Facing starts left in levels whose LevelManager scrolls toward negative x.
        if(GameObject.Find("_LevelManager") != null)
        {
            if(GameObject.Find("_LevelManager").GetComponent<LevelManager>().scrollDir.x < 0)
            {
                lookingRight = false;
            }
        }
            

        guiStyle = new GUIStyle();
        guiStyle.fontStyle = FontStyle.Bold;
        guiStyle.normal.textColor = playerColor;

        lastLocation = transform.position;
        costumesManager = gameManager.GetComponent<CostumesManager>();

        // Every child renderer and skeleton animation is switched off; only ValSprite or HueSprite
        // is switched back on, chosen by the costume's femaleSkeleton flag, and that renderer
        // becomes sprite.
        foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            // Disable all sprites to prepare for costume initialization

            m.enabled = false;
            if(m.GetComponent<SkeletonAnimation>())
                m.GetComponent<SkeletonAnimation>().enabled = false;

            if (m.gameObject.name == "ValSprite")
            {
                if (costumesManager.GetCostume(playerNum).femaleSkeleton)
                {
                    isVal = true;
                    sprite = m;
                    sprite.enabled = true;
                    sprite.GetComponent<SkeletonAnimation>().enabled = true;
                }
            }
            else if (m.gameObject.name == "HueSprite")
            {
                if (!costumesManager.GetCostume(playerNum).femaleSkeleton)
                {
                    isVal = false;
                    sprite = m;
                    sprite.enabled = true;
                    sprite.GetComponent<SkeletonAnimation>().enabled = true;
                }
            }
        }

        // Raycast mask of every layer except Player and PlatformNoPlayer, so the ground and wall
        // probes ignore those two layers.
        mask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("PlatformNoPlayer")));

        myAnimation = sprite.GetComponent<SkeletonAnimation>();
        animController = sprite.GetComponent<Animator>();

        //initialize costume
        costumesManager.WearCostume(playerNum, myAnimation);
        // costumeCode is later passed to SoundManager and checked by setColor.
        costumeCode = costumesManager.GetCharacterCode(playerNum);

        costumeInitialized = true;
        
        //init god mode
        if (GameManager.instance.godCheat && !NetworkManager.instance && GameManager.instance.gameMode == 1)
        {
            // God mode is only granted offline, with the god cheat on and gameMode 1; it also arms
            // bounce so falls bounce instead of killing.
            godMode = true;
            bounce = true;
        }
    }

    /// <summary>
    /// Physics step. The owner or offline copy, when not frozen, runs the ground probe, advances
    /// any boost, caps fall speed, applies idle friction and damps released jumps; the up-direction
    /// reset and the forceTime countdown run on every copy, frozen or not.
    /// </summary>
    void FixedUpdate()
    {
        if (!isFrozen)
        {
            if ((NetworkManager.instance == null || photonView.isMine))
            {
                if (myRigidbody.IsSleeping())
                    myRigidbody.WakeUp();

                // Grounding runs first so isGrounded, groundNorm and the body rotation are current
                // for the boost and friction code below.
                CheckGrounded();

                if (isBoosting)
                {
                    // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the boost
                    // drains in physics time.
                    boostTime -= Time.deltaTime;

                    // Make boost speed based on boostSmooth, with full boost as centered

                    float speed = 1;

                    // Boost speed ramps in and out over the first and last boostSmooth fraction of
                    // the boost, and sits at full speed in between. boostSmooth is clamped to 0 to
                    // 0.5 so the two ramps cannot overlap past the midpoint. For example, with
                    // boostSmooth 0.25 and a 0.5 s boost, at 0.05 s progress = 0.1 and
                    // SmoothStep(0.1/0.25 = 0.4) is about 0.35. From 0.125 s to 0.375 s the speed
                    // factor is 1.
                    if (boostSmooth != 0)
                    {
                        float progress = (initBoostTime - boostTime) / (initBoostTime);
                        boostSmooth = Mathf.Clamp(boostSmooth, 0, 0.5f);

                        speed = Mathf.Min(Mathf.SmoothStep(0, 1, progress / (boostSmooth)), Mathf.SmoothStep(0, 1, (1 - progress) / boostSmooth));
                    }

                    // A mostly horizontal boost follows the ground: the world tangent
                    // (groundNorm.y, -groundNorm.x) is mapped into the relative frame with RelVel,
                    // scaled and mapped back, so on a slope the boost runs along the surface.
                    if (Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y))
                    {
                        Vector3 boostVector = Mathf.Sign(boostDir.x) * new Vector3(groundNorm.y, -groundNorm.x, 0);

                        // CheckWall returns true when the way is clear; a blocked path ends the
                        // boost, turns off all child particle emission and clamps relative speed
                        // to maxWalk and maxFall.
                        if (CheckWall(boostVector))
                        {
                            // Boost aligned with the ground

                            myRigidbody.velocity = RelToWorld(boostDir.x * boostSpeed * speed * RelVel(groundNorm.y, -groundNorm.x));
                        }
                        else
                        {
                            // Stopping boost

                            isBoosting = false;
                            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                            {
                                p.enableEmission = false;
                            }

                            // To prevent walking in the midair, check for walls first

                            myRigidbody.velocity = RelToWorld(
                                Mathf.Clamp(RelVel().x, -maxWalk, maxWalk),
                                Mathf.Clamp(RelVel().y, -maxFall, maxFall));
                        }
                    }
                    else // (Mathf.Abs(boostDir.y) >= Mathf.Abs(boostDir.x))
                    {
                        // A vertical or diagonal boost uses its full direction when clear; if that
                        // path is blocked but straight up is clear and the boost points upward, it
                        // turns into a pure up boost, else it ends.
                        if (CheckWall(RelToWorld(boostDir.normalized * boostSpeed)))
                        {
                            // Using full boost velocity

                            myRigidbody.velocity = RelToWorld(boostDir.normalized * boostSpeed * speed);
                        }
                        else if (CheckWall(RelToWorld(transform.up * boostSpeed)) && boostDir.y > 0)
                        {
                            // Need to boost up a wall

                            // Set vertical velocity to 0, so no double boosting
                            myRigidbody.velocity = RelToWorld(0, Mathf.Clamp(RelVel().y, -maxFall, maxFall));

                            // From here the boost is straight up in the relative frame, and the
                            // punch visual below is turned to match.
                            boostDir = Vector3.up;

                            // Set punch angle to fit up boost

                            if (currPunch != null)
                            {
                                GameObject punchSprite = currPunch.GetComponent<Punch>().GetVisual();
                                if (punchSprite != null)
                                    punchSprite.transform.localRotation = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
                            }
                        }
                        else
                        {
                            // Stopping boost

                            isBoosting = false;
                            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                            {
                                p.enableEmission = false;
                            }

                            // To prevent walking in the midair, check for walls first

                            myRigidbody.velocity = RelToWorld(
                                Mathf.Clamp(RelVel().x, -maxWalk, maxWalk),
                                Mathf.Clamp(RelVel().y, -maxFall, maxFall));
                        }
                    }

                    // When boostTime runs out the boost ends; a downward boost also lifts the
                    // landing lock and removes its punch.
                    if (boostTime <= 0)
                    {
                        // Out of boost time

                        if (boostDir.y < 0)
                        {
                            waitForGrounded = false;

                            if (currPunch != null)
                                Destroy(currPunch);
                        }

                        isBoosting = false;
                        foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                        {
                            p.enableEmission = false;
                        }

                        // To prevent walking in the midair, check for walls first

                        myRigidbody.velocity = RelToWorld(
                            Mathf.Clamp(RelVel().x, -maxWalk, maxWalk),
                            Mathf.Clamp(RelVel().y, -maxFall, maxFall));
                    }
                }

                // Terminal fall speed in the relative frame: with maxFall 1, a relative y of -3
                // becomes -1. During the landing lock with no punch, maxCooldownFall is the limit
                // instead.
                if (!isBoosting)
                {
                    if (waitForGrounded && currPunch == null)
                        myRigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxCooldownFall));
                    else
                        myRigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxFall));
                }

                //slippery ground ////////////////////////////////////////////////////////////
                if (isGrounded && isMoving == 0 && !isJumping && !isBounced && !isStunned && !isInStasis && !isBoosting)
                {
                    // Idle on the ground: projecting onto upDir drops all motion along the surface
                    // and halving cuts the rest, so the player stops at once instead of sliding.
                    myRigidbody.velocity = Vector3.Project(myRigidbody.velocity, upDir) / 2;
                }

                //slipper air friction
                if (airFriction && !isGrounded && isMoving == 0 && !isStunned && !isInStasis && !isBounced && !isBoosting)
                {
                    // Idle in the air with CheckWall finding both sides passable: only motion
                    // along tarUpDir is kept, removing sideways drift.
                    if (CheckWall(Vector3.right) && CheckWall(-Vector3.right))
                    {
                        myRigidbody.velocity = Vector3.Project(myRigidbody.velocity, tarUpDir);
                    }
                }

                // A bounce suppresses the jump state until the top of the arc, where relative y
                // stops being positive.
                if (isBounced)
                {
                    isJumping = false;
                    if (RelVel().y <= 0)
                    {
                        isBounced = false;
                    }
                }

                if (isJumping)
                {
                    // The jump phase ends near the apex (relative y at most 1) or once the ground
                    // normal differs from up by more than 5 degrees.
                    if (RelVel().y <= 1 || Vector3.Angle(groundNorm, upDir) > 5)
                    {
                        isJumping = false;
                    }
                }

                if (jumpBuffer > 0)
                {

                    jumpBuffer -= Time.deltaTime;


                }

                if (slideBuffer > 0)
                {
                    slideBuffer -= Time.deltaTime;


                }

                // Releasing jump while still rising subtracts jumpDampen per second along up,
                // giving a lower jump; holding it keeps the full arc.
                if (isJumping && !holdJump && !isBounced && RelVel().y > 0)
                {

                    myRigidbody.velocity -= jumpDampen * Time.deltaTime * upDir;

                }
            }
        }
        
        // Runs on every copy; SetUp refreshes this to 0.1 for any non-up direction, so it only
        // expires once those requests stop.
        upDirReset -= Time.deltaTime;

        // forceTime comes from SetForce; when it expires and the player is not mid-jump, jumps and
        // the attack cooldown are restored.
        if(forceTime > 0)
        {
            forceTime -= Time.deltaTime;

            if (forceTime <= 0 && !isJumping)
            {
                ResetJumps();
            }
        }

        // Once no non-up direction has been requested for upDirReset seconds, up is steered back
        // to world up, at most 30 × fixed step radians per step, or at once when the space below
        // is clear.
        if(upDir != Vector3.up && upDirReset <= 0)
        {
            SetUp(Vector3.up, 30);
        }
    }

    /// <summary>
    /// Per-frame logic. The owner or offline copy updates timers, stats, the landing lock, the
    /// invulnerability blink and sprite facing; remote copies run UpdateRemote instead. The
    /// off-screen cursor check at the end runs for every copy.
    /// </summary>
    void Update()
    {
        if ((NetworkManager.instance == null || photonView.isMine))
        {
            // An airborne body that has almost stopped (speed under 0.01) is moved 0.05 units
            // along -upDir each frame so it keeps dropping toward the ground.
            if (!isGrounded && !isFrozen && !isBoosting)
            {
                if (myRigidbody.velocity.magnitude < .01f)
                {
                    transform.position -= upDir * .05f;
                }
            }
            // Animator parameters are written before the timers below change state, so they show
            // the state from before this frame's countdowns.
            UpdateState();

            if (isFrozen)
            {
                // A frozenTimer of -1 keeps the player frozen until Unfreeze is called; any other
                // value counts down and unfreezes once it is no longer positive.
                if (frozenTimer > 0)
                {
                    frozenTimer -= Time.deltaTime;
                }
                else if(frozenTimer != -1)
                {
                    Unfreeze();
                }
            }
            else 
            {
                // The attack cooldown only ticks once the punch object is gone and the landing
                // lock is off.
                if (attackTimer > 0 && currPunch == null && !waitForGrounded)
                {
                    attackTimer -= Time.deltaTime;
                }

                if (doubleJumpBuffer > 0)
                {
                    doubleJumpBuffer -= Time.deltaTime;
                }

                animController.SetFloat("attackTimer", attackTimer);
                animController.SetBool("attacking", currPunch != null);

                // With no punch left, the landing lock ends as soon as the player is grounded,
                // checked near the apex or while on a slope.
                if (waitForGrounded && currPunch == null && (RelVel().y <= 1 || Vector3.Angle(groundNorm, upDir) > 5))
                {
                    waitForGrounded = !isGrounded;
                }
                else if (isBoosting && currPunch == null)
                {
                    // A boost with no punch object is cut short: a zero boostTime makes the next
                    // FixedUpdate end it, and the landing lock stays on while airborne.
                    boostTime = 0;
                    waitForGrounded = !isGrounded;
                }

                //variable track
                if (Mathf.Abs((lastLocation - transform.position).magnitude) >= 1)
                {
                    // Distance is added in whole units each time the player has moved at least 1
                    // unit; moving 1.7 adds 1, and the 0.7 is dropped because lastLocation is
                    // reset.
                    if (NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("runDist", Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position)));
                    if (gameManager.playerStats != null) gameManager.playerStats[playerNum].runDist += Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position));
                    lastLocation = transform.position;
                }

                if (!isGrounded)
                {
                    // Every full second in the air adds 1 to the flyingTime stat; the timer is not
                    // cleared on landing, so short hops add up.
                    flyingTime += Time.deltaTime;
                    if (flyingTime >= 1)
                    {
                        if (NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("flyingTime", 1);
                        flyingTime = 0;
                    }
                }
            }

            if (isStunned)
            {
                // The stun timer pauses during the landing lock, so the stun outlasts that time in
                // the air.
                if (!waitForGrounded)
                    stunTimer -= Time.deltaTime;
                if (stunTimer <= 0)
                    isStunned = false;
            }

            //track delta y when grounded
            if (isGrounded)
            {
                // Keeps the largest rise above lastGroundedPosition seen while isGrounded holds;
                // jump and CheckGrounded report it as jumpDist.
                if (transform.position.y > lastGroundedPosition.y && transform.position.y - lastGroundedPosition.y > maxJumpedHeight)
                {
                    maxJumpedHeight = transform.position.y - lastGroundedPosition.y;
                }
            }

            if (isTaunting)
            {
                tauntTimer -= Time.deltaTime;
                if (tauntTimer <= 0)
                {
                    isTaunting = false;
                }
            }

            // bounce lapses when bounceTimer, set to 1 by Kill after each bounce, runs out; with
            // the god cheat on the countdown is skipped.
            if (bounceTimer > 0 && !GameManager.instance.godCheat)
            {
                bounceTimer -= Time.deltaTime;
                if (bounceTimer <= 0)
                {
                    bounce = false;
                }
            }

            if (stasisTimer > 0)
            {
                stasisTimer -= Time.deltaTime;
                if (stasisTimer <= 0)
                    isInStasis = false;
            }

            if (invulnTimer > 0)
            {
                invulnTimer -= Time.deltaTime;

                // Invulnerability blink, skipped while stunned: every 0.02 s the sprite's local z
                // toggles between -100 and its normal depth. Player 2's normal depth is -2.75 +
                // 2/100 = -2.73; any z above -10 counts as normal.
                if (!isStunned && immuneTimer <= 0)
                {
                    immuneTimer = 0.02f;

                    float zPos = sprite.transform.localPosition.z > -10 ? -100.0f : -2.75f + playerNum / 100.0f;

                    foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
                    {
                        if (m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
                        {
                            m.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, zPos);
                        }
                    }
                }
                else if (immuneTimer > 0)
                {
                    immuneTimer -= Time.deltaTime;
                }

                // When invulnerability ends the sprite returns to its normal depth and the blink
                // timer is cleared.
                if (invulnTimer <= 0)
                {
                    foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
                    {
                        if (m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
                        {
                            m.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum / 100.0f);
                        }
                    }
                    immuneTimer = 0;
                }
            }

            // Facing is shown by mirroring the sprite's x scale; skipped while time is paused
            // (timeScale at most 0.01).
            if (Time.timeScale > 0.01f)
            {
                if (lookingRight)
                {
                    sprite.transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
                }
                else
                {
                    sprite.transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
                }
            }
        }
        else if(NetworkManager.instance != null && !photonView.isMine)
        {
            UpdateRemote();
        }

        // Out of screen

        Camera screenCam = Camera.main;
        if (screenCam != null)
        {
            Transform camTransform = screenCam.transform;
            if (camTransform != null)
            {
                // The cursor appears when the player leaves 22.5 units either side of the camera,
                // or more than 12.5 below or 12 above it, and goes away only once back within 12
                // vertically. At 12.2 below the camera the current state is kept.
                if (transform.position.x < camTransform.position.x - 22.5 || transform.position.x > camTransform.position.x + 22.5 || transform.position.y < camTransform.position.y - 12.5 || transform.position.y > camTransform.position.y + 12)
                {
                    if (!outOfScreen)
                    {
                        outOfScreen = true;
                        cursor = Instantiate(outOfScreenCursor, transform.position - new Vector3(0, 0, 6), transform.rotation);
                        cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);
                        cursor.GetComponent<ColoredObject>().Initialize(gameObject);
                        cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));
                    }
                }
                if (outOfScreen && transform.position.x > camTransform.position.x - 22.5 && transform.position.x < camTransform.position.x + 22.5 && transform.position.y > camTransform.position.y - 12 && transform.position.y < camTransform.position.y + 12)
                {
                    outOfScreen = false;
                    if (cursor != null)
                        Destroy(cursor);
                }
            }
        }
    }

    public bool GetTaunting()
    {
        return isTaunting;
    }

    public bool getStunned()
    {
        return isStunned;
    }

    /// <summary>
    /// World-space walk direction for this frame, set by move.
    /// </summary>
    Vector3 movingDir;

    /// <summary>
    /// Applies horizontal input for one frame: input x is laid along the ground tangent, facing is
    /// updated, and speed along the surface is raised toward the walk cap, or only allowed to drop
    /// when already above it.
    /// </summary>
    public void move(Vector3 moveDir)
    {
        float prevXVel = RelVel().x;

        // Ground tangent: flat ground with groundNorm (0,1) gives (1,0); groundNorm (0.6,0.8)
        // gives (0.8,-0.6).
        movingDir = moveDir.x * new Vector3(groundNorm.y, -groundNorm.x, 0);

        // No movement while stunned, taunting, in stasis, or while upDir is still rotating toward
        // tarUpDir; during an attack only the landing lock with no punch allows it.
        if (!isStunned && !isTaunting && !isInStasis && upDir == tarUpDir)
        {
            //finalize the direction you're moving in
            if (attackTimer <= 0 || (waitForGrounded && currPunch == null))
            {
                // Facing follows movingDir.x when up is mostly vertical and movingDir.y when it is
                // mostly horizontal; a ceiling with rotateInputWithUp, or a wall with up pointing
                // right, inverts the result.
                if (Mathf.Abs(upDir.y) > Mathf.Abs(upDir.x))
                {
                    // Vertical perspective

                    if (movingDir.x > 0)
                    {
                        lookingRight = true;
                    }
                    else if (movingDir.x < 0)
                    {
                        lookingRight = false;
                    }

                    if (upDir.y < 0 && rotateInputWithUp) lookingRight = !lookingRight;
                }
                else
                {
                    // Horizontal perspective

                    if (movingDir.y > 0)
                    {
                        lookingRight = true;
                    }
                    else if (movingDir.y < 0)
                    {
                        lookingRight = false;
                    }

                    if (upDir.x > 0) lookingRight = !lookingRight;
                }

                // Without rotateInputWithUp, input on a surface more than 95° from world up is
                // reversed, so pressing right still moves right on screen: upside down, groundNorm
                // (0,-1) gives tangent (-1,0), which the flip turns back into (1,0).
                if (!rotateInputWithUp)
                    movingDir *= (QuickAngle(Vector2.up, upDir) > 95 ? -1 : 1);


                // In the air the input is scaled by airControl, 0.8 by default.
                if (!isGrounded)
                {
                    movingDir *= airControl;
                }

                // The movement probe sits slightly lower along the body; input is only applied
                // when the way ahead is clear.
                if (CheckWall(movingDir, true))
                {
                    //cap speed indirectly, velocity cast clamped will maintain

                    Vector3 projVel = RelToWorld(RelVel().x, 0);

                    // Below the cap, input is added and speed along the surface clamped, then
                    // scaled by airSpeedMod in the air; during the landing lock with no punch,
                    // maxCooldownWalk is the cap and no scaling applies.
                    if (Mathf.Abs(projVel.magnitude) < maxWalk)
                    {
                        projVel = myRigidbody.velocity;
                        projVel += movingDir * walkSpeed;

                        if (waitForGrounded && currPunch == null)
                        {
                            projVel = RelToWorld(
                                Mathf.Clamp(RelVel(projVel).x, -maxCooldownWalk, maxCooldownWalk),
                                RelVel(projVel).y);
                        }
                        else
                        {
                            projVel = RelToWorld(
                                Mathf.Clamp(RelVel(projVel).x, -maxWalk, maxWalk) * (isGrounded ? 1 : airSpeedMod),
                                RelVel(projVel).y);
                        }

                        myRigidbody.velocity = projVel;
                    }
                    else if (Vector3.SqrMagnitude(myRigidbody.velocity) > Vector3.SqrMagnitude(myRigidbody.velocity + movingDir * walkSpeed))
                    {
                        // At or over the cap, input only applies when it lowers the speed: at
                        // velocity (6,0) with walkSpeed 1, input (-1,0) gives 25 < 36 and applies,
                        // while (1,0) gives 49 and is ignored.
                        myRigidbody.velocity += movingDir * walkSpeed;
                    }

                    Debug.DrawRay(transform.position, movingDir * 4, playerColor); 

                    //spawn running particles (should be around certain speed)

                    if (Mathf.Abs(prevXVel) < 0.05f || QuickAngle(movingDir, myRigidbody.velocity) > 90)
                    {

                        // Running dust appears on starting from rest (speed under 0.05) or on
                        // pushing against the current velocity, only while grounded and while
                        // fewer than two Suicide components exist among the children.
                        if (GetComponentsInChildren<Suicide>().Length < 2 && isGrounded)
                        {
                            // The smoke is parented briefly so its local position is set in the
                            // player's rotated frame, then detached so it stays where it spawned;
                            // the sign of its x scale follows the input and is reversed upside
                            // down.
                            GameObject smoke = Instantiate(runningParticles, transform.position + new Vector3(-0.5f * Mathf.Sign(moveDir.x) * (lookingRight ? 1 : -1), -0.25f), Quaternion.identity);
                            smoke.transform.parent = transform;
                            smoke.transform.localRotation = Quaternion.identity;
                            smoke.transform.localPosition = new Vector3(-0.5f * Mathf.Sign(moveDir.x) * (QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1), -0.25f);
                            smoke.transform.parent = null;

                            smoke.transform.localScale = new Vector3(Mathf.Abs(smoke.transform.localScale.x) * Mathf.Sign(moveDir.x) * (QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1), Mathf.Abs(smoke.transform.localScale.y), Mathf.Abs(smoke.transform.localScale.z));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sphere-casts 0.8 units along dir and returns true when the player may go that way: nothing
    /// hit, a Player- or Physics-tagged object, a breakable passing the boost angle test, a
    /// floor-like surface within 30° of up while grounded and not boosting, or a Platform whose
    /// GetJumpable allows it. Other hits return false.
    /// </summary>
    bool CheckWall(Vector3 dir, bool moveCheck = false)
    {
        Debug.DrawRay(transform.position, dir);

        bool jumpable = true;

        RaycastHit hit = new RaycastHit();
        // Radius 0.7 from the body centre, or 0.095 lower along transform.up for movement checks,
        // against the layer mask built in Start.
        if (Physics.SphereCast(transform.position + (moveCheck ? -transform.up * 0.095f : Vector3.zero), 0.7f, dir, out hit, 0.8f, mask) && hit.transform.gameObject.tag != "Player" && hit.transform.gameObject.tag != "Physics")
        {
            // Check boost direction

            if (!isBoosting || !((hit.transform.gameObject.GetComponent<Breakable>() != null) && boostDir.y < boostDir.x && QuickAngle(RelToWorld(boostDir), Vector3.Scale(hit.normal, Vector3.up + Vector3.right)) <= 120))
            {
                // Check floor angles

                if (isBoosting || !isGrounded || !((QuickAngle(upDir, Vector3.Scale(hit.normal, Vector3.up + Vector3.right)) <= 30)))
                {
                    // Platforms decide per player and per collider whether they block.
                    if (hit.transform.gameObject.GetComponent<Platform>() != null)
                    {
                        jumpable = hit.transform.gameObject.GetComponent<Platform>().GetJumpable(playerNum, hit.collider);
                    }
                    else
                    {
                        jumpable = false;
                    }

                    if (!jumpable)
                    {
                        Debug.DrawRay(hit.point, hit.normal, Color.red, 1.0f);
                    }
                }
            }
        }
        return jumpable;
    }

    /// <summary>
    /// Lightning stuns store code -2, which lets any later hit with a code of 0 or more override
    /// the invulnerability.
    /// </summary>
    public void stun(float stunTime, bool lightning)
    {
        if (lightning) stun(stunTime, -2);
        else stun(stunTime);
    }

    /// <summary>
    /// Counts the stun in the stats, resets the sprite depth in case the blink had moved it, and
    /// starts both timers. With stunTime 1 and invulnTime 1.5 the player is stunned for at least 1
    /// s (the stun timer pauses during the landing lock) and invulnerable for 2.5 s.
    /// </summary>
    public void stun(float stunTime, int newCode = -1)
    {

        if (gameManager == null)
        {
            gameManager = GameManager.instance;
        }
        if (NetworkManager.playersIControl[playerNum])
        {
            StatTracker.ModStat("numStunned", 1);
        }
        gameManager.playerStats[playerNum].numStunned++;
        // -1 leaves the existing code, so Hit can set stunCode itself before calling this.
        if (newCode != -1) stunCode = newCode;

        if (isTaunting)
        {
            if (NetworkManager.playersIControl[playerNum])
            {
                StatTracker.ModStat("numStunnedTaunt", 1);
            }
            gameManager.playerStats[playerNum].numStunnedTaunt++;
        }

        foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            if (m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
            {
                m.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum / 100.0f);
            }
        }

        isStunned = true;
        animController.SetTrigger("stun");
        stunTimer = stunTime;
        invulnTimer = stunTime + invulnTime;
    }

    /// <summary>
    /// Starts an attack locally or replays one received by RPC. Remote copies skip the checks;
    /// locally it is refused while stunned, taunting, on cooldown or under a speed power-up, for
    /// attack 2 on the ground, and for attack 4 unless charging.
    /// </summary>
    [PunRPC]
    public void Punch(int atkNum = 0, bool charging = false)
    {
        if(((NetworkManager.instance != null && !photonView.isMine) || !(isStunned || isTaunting || attackTimer > 0 || (atkNum == 4 && !charging) || (atkNum == 2 && isGrounded) || maxWalk != startMaxWalk)))
        {
            if (currPunch != null)
            {
                Destroy(currPunch);
            }

            //create punch object
            currPunch = Instantiate(punchObj, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);

            // Attack 3 marks the player airborne at once.
            if (atkNum == 3)
            {
                isGrounded = false;
            }


            //throw punch in direction
            Punch punchScript = currPunch.GetComponent<Punch>();
            punchScript.transform.parent = transform;
            punchScript.transform.localRotation = Quaternion.identity;
            punchScript.setColor(playerNum);

            // A ground attack (0) thrown in the air becomes attack 1.
            if (!isGrounded && atkNum == 0)
            {
                atkNum = 1;
            }

            animController.SetTrigger("attack");
            animController.SetInteger("atkNum", atkNum);
            punchScript.atkNum = atkNum;

            // Only the owner relays, with charging false, since remote copies skip the checks
            // anyway.
            if (NetworkManager.instance != null && photonView.isMine)
            {
                photonView.RPC("Punch", PhotonTargets.Others, atkNum, false);
            }
        }
        else if(atkNum == 4 && !(isStunned || isTaunting) && maxWalk == startMaxWalk)
        {
            // An attack 4 refused only for cooldown or for not charging restarts: the cooldown and
            // current punch are cleared and Punch calls itself with charging true, which now
            // passes, so it recurses only once.
            attackTimer = 0;
            Destroy(currPunch);
            Punch(4, true);
        }
    }

    /// <summary>
    /// Applies a hit unless invulnerable, though CheckStunCode can still let it through. It ends
    /// any boost and landing lock, sets knockback, removes the punch, stuns, rumbles, plays a
    /// voice, stops a taunt and counts down health; returns whether the hit landed.
    /// </summary>
    [PunRPC]
    public bool Hit(float stunTime, Vector2 forceDir, int newCode = -1, bool waitGround = false, bool remote = false)
    {
        if (!IsInvuln() || CheckStunCode(newCode))
        {
            if (isBoosting)
            {
                isBoosting = false;
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                {
                    p.enableEmission = false;
                }
            }

            waitForGrounded = false;

            // Knockback is given in the relative frame and also stored in frozenVel, so a hit-stop
            // Freeze keeps it and Unfreeze restores it.
            if(forceDir != Vector2.zero)
            {
                frozenVel = RelToWorld(forceDir);
                myRigidbody.velocity = frozenVel;
            }

            if(currPunch != null)
            {
                Destroy(currPunch);
            }

            // Set here because stun is called without a code and then leaves stunCode unchanged.
            stunCode = newCode;

            stun(stunTime);

            InputParser.Rumble(GetComponent<PlayerInput>().GetLocalNum(), 2);
            
            // Codes of 0 or more play the hit voice unless code mod 6 is 5: 3 and 10 play it, 5
            // and 11 do not.
            if (newCode >= 0 && newCode % 6 != 5)
                SoundManager.PlayVoice("Hit", isVal, playerNum, 3, costumeCode);

            isTaunting = false;

            if (tauntSound != null)
                tauntSound.Stop();

            // Only positive health counts down; reaching 0 kills at the current position.
            if(health > 0)
            {
                health--;
                if (health == 0)
                    Kill(transform.position);
            }

            // A local hit is relayed to the other clients with remote true; a hit received that
            // way adds a hit particle 5.5 lower in z with a random offset of up to 0.5 in x and y.
            if (NetworkManager.instance != null && !remote)
            {
                photonView.RPC("Hit", PhotonTargets.Others, stunTime, forceDir, newCode, waitGround, true);
            }
            else if (NetworkManager.instance != null)
            {
                GameObject particle = Instantiate(punchObj.GetComponent<Punch>().particle, transform.position - Vector3.forward * 5.5f + Vector3.right * UnityEngine.Random.Range(-.5f,.5f) + Vector3.up * UnityEngine.Random.Range(-.5f, .5f), Quaternion.identity);   
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles a jump press (true) or release (false). A press on the ground or within the coyote
    /// window does a ground jump; otherwise it spends the double jump once doubleJumpBuffer has
    /// lapsed. A release only clears holdJump, which FixedUpdate reads to damp the rise.
    /// </summary>
    public void jump(bool startJump = true)
    {
        if (startJump)
        {
            if (!isStunned && !isInStasis && !isTaunting && upDir == tarUpDir && attackTimer <= 0)
            {
                isBounced = false;
                if (isGrounded || jumpBuffer > 0)
                {
                    animController.SetTrigger("jump");

                    if(NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("numJump", 1);
                    gameManager.playerStats[playerNum].numJump++;

                    // The take-off point is only recorded from real ground; in the coyote window
                    // CheckGrounded has already saved it.
                    if (isGrounded)
                    {
                        lastGroundedPosition = transform.position;
                    }

                    isGrounded = false;

                    if (NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
                    maxJumpedHeight = 0;

                    // Speed along the surface is kept and upward speed set to jumpStrength, 5 by
                    // default.
                    myRigidbody.velocity = RelToWorld(RelVel().x, jumpStrength);
                    isJumping = true;
                    holdJump = true;
                    doubleJumpBuffer = 0.02f;

                    SoundManager.PlayVoice("Jump", isVal, playerNum, 3, costumeCode);

                    // World x is then scaled by airSpeedMod.
                    myRigidbody.velocity = Vector3.Scale(myRigidbody.velocity, new Vector3(airSpeedMod, 1, 1));

                    if (currPunch != null)
                        Destroy(currPunch);
                }
                else if (jumpRemaining && doubleJumpBuffer <= 0)
                {
                    animController.SetTrigger("doubleJump");

                    jumpRemaining = false;

                    // The double jump uses jumpStrength × doubleJumpMod, 5 × 1.1 = 5.5 with the
                    // defaults.
                    myRigidbody.velocity = RelToWorld(RelVel().x, jumpStrength * doubleJumpMod);
                    isJumping = true;
                    holdJump = true;

                    SoundManager.PlayVoice("DoubleJump", isVal, playerNum, 3, costumeCode);

                    if (currPunch != null)
                        Destroy(currPunch);
                }
            }
        }
        else
        {
            holdJump = false;
        }
    }

    /// <summary>
    /// Starts a boost imposed from outside, bypassing hasBoost and the stun checks. newBoostDir
    /// gives direction and speed together: (3,4) while facing left becomes boostDir (-3,4) with
    /// boostSpeed 5, and boostSpeed keeps that value for later boosts.
    /// </summary>
    public void ForceBoost(Vector2 newBoostDir, float newBoostTime)
    {
        if (preBoost != null)
        {
            Destroy (preBoost);
        }

        boostDir = new Vector3(newBoostDir.x * (lookingRight ? 1 : -1), newBoostDir.y);
        boostTime = newBoostTime;
        initBoostTime = boostTime;
        boostSpeed = newBoostDir.magnitude;

        isBoosting = true;

        //Check for height

        if (Mathf.Abs(newBoostDir.y) < 0.1f)
        {
            //too flat
            GameObject smoke = Instantiate(runningParticles, transform.position + new Vector3((lookingRight ? 1 : -1) * -1.5f, 1.2f), Quaternion.identity);
            // A nearly flat boost (|y| under 0.1) leaves a large puff of smoke behind, placed in
            // the player's rotated frame like the running dust.
            smoke.transform.parent = transform;
            smoke.transform.localRotation = Quaternion.identity;
            smoke.transform.localPosition = new Vector3(-1.5f * (lookingRight ? 1 : -1), 0.75f);
            smoke.transform.parent = null;

            smoke.transform.localScale = Vector3.Scale(smoke.transform.localScale, new Vector3((lookingRight ? 1 : -1) * 4, 4, 4));
        }

        //Check for boost particle class

        ParticleSystem ps = gameObject.GetComponentInChildren<ParticleSystem>();
        // The first particle system found among the children is destroyed before new boost
        // particles are attached.
        if (ps != null)
        {
            Destroy(ps.gameObject);
        }

        // The new particles point opposite the boost and their first child is tinted with
        // playerColor.
        GameObject p = Instantiate(boostParticles, transform.position + -Vector3.forward * 4.9f + upDir * 0.4f, Quaternion.identity);
        p.transform.parent = transform;
        p.transform.localRotation = Quaternion.LookRotation(new Vector3(boostDir.x, boostDir.y, 0) * -1, Vector3.forward);
        currBoost = p;
        p.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = playerColor;
    }

    /// <summary>
    /// Player-triggered boost: needs hasBoost, which it spends, and is refused while stunned, in
    /// stasis, taunting or on cooldown. The direction is used as given in the relative frame;
    /// duration and speed come from boostTime and boostSpeed.
    /// </summary>
    public void boost(Vector3 newBoostDir)
    {
        if (!isStunned && !isInStasis && !isTaunting && hasBoost && attackTimer <= 0)
        {
            if (preBoost != null)
            {
                Destroy(preBoost);
            }
            boostDir = newBoostDir;
            isBoosting = true;

            // A mostly sideways boost sets the boosting animator flag; otherwise the double-jump
            // animation plays.
            if (Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y))
            {
                animController.SetBool("boosting", true);
            }
            else
            {
                animController.SetTrigger("doubleJump");
            }

            hasBoost = false;

            PowerupsController powerups = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
            // The costume's trail is attached with offsets from PowerupsController and told to
            // last boostTime.
            GameObject p = Instantiate(gameManager.gameObject.GetComponent<CostumesManager>().GetMyTrail(playerNum), transform.position + new Vector3(powerups.runningHorizontalOffset, powerups.runningVerticalOffset, 0), Quaternion.identity);
            p.transform.parent = transform;
            p.GetComponent<ParticleDeath>().Initialize(boostTime, true);
        }
    }

    public bool IsLookingRight()
    {
        return lookingRight;
    }

    public int GetLookingRight()
    {
        return lookingRight ? 1 : -1;
    }

    public void SetLookingRight(bool newLook)
    {
        // Only remote copies accept a facing from outside; the owner and offline copies keep their
        // own.
        if (NetworkManager.instance == null || photonView.isMine) return;
        lookingRight = newLook;

    }

    public bool IsInvuln()
    {
        return invulnTimer > 0;
    }

    /// <summary>
    /// Local taunts need ground and no boost, stun, taunt or cooldown; they last 1.6 s, count in
    /// the stats and are relayed with taunt number 0. A relayed call only plays the taunt sound.
    /// </summary>
    [PunRPC]
    public void Taunt(int tauntNum = 0, bool isRemote = false)
    {
        if (isGrounded && !isBoosting && !isStunned && !isTaunting && attackTimer <= 0 && !isRemote)
        { 
            tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);

            isTaunting = true;

            if (tauntNum == 0)
            {
                tauntTimer = 1.6f;
            }
            else
            {
                tauntTimer = 1.6f;
            }

            animController.SetTrigger("taunt");
            animController.SetInteger("tauntNum", tauntNum);

            if (NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("numTaunt", 1);
            gameManager.playerStats[playerNum].numTaunt++;

            if(NetworkManager.instance != null)
            {
                photonView.RPC("Taunt", PhotonTargets.Others, 0, true);
            }
        }
        else if(isRemote)
        {
            tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);
        }
    }

    /// <summary>
    /// Freezes with no timer (-1), lasting until Unfreeze.
    /// </summary>
    public void Freeze()
    {
        Freeze(-1);
    }

    /// <summary>
    /// Locks the rigidbody, optionally for newTime seconds. A call while already frozen changes
    /// nothing, so a running freeze is neither extended nor shortened. With fromHit, input, both
    /// animations and the current punch are paused too.
    /// </summary>
    public void Freeze(float newTime, bool fromHit = false)
    {
        if (!isFrozen)
        {
            // Freezing mid-rotation puts upDir back to the last fully reached direction.
            if(upDir != tarUpDir)
            {
                upDir = lastUpDir;
            }
            frozenTimer = newTime;
            isFrozen = true;
            if (frozenVel == Vector2.zero)
                frozenVel = (Vector2)myRigidbody.velocity;
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

            if (fromHit)
            {
                if(currPunch != null)
                {
                    currPunch.GetComponent<Punch>().Freeze();
                }
                GetComponent<PlayerInput>().disableControl = true;
                animController.speed = 0;
                myAnimation.timeScale = 0;
            }
        }
    }

    /// <summary>
    /// Restores the usual constraints (rotation and z position locked), gives back the saved
    /// velocity unless a boost is running, clears it, and re-enables input and animation.
    /// </summary>
    public void Unfreeze()
    {
        if(currPunch != null && currPunch.GetComponent<Punch>() != null)
        {
            currPunch.GetComponent<Punch>().Unfreeze();
        }
        frozenTimer = -1;
        isFrozen = false;
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
        if(!isBoosting)
            myRigidbody.velocity = frozenVel;

        GetComponent<PlayerInput>().disableControl = false;
        animController.speed = 1;
        myAnimation.timeScale = 1;
        frozenVel = Vector2.zero;
    }


    //find who to parent to
    public Transform FindParent(Vector2 remoteOrigin)
    {
        // Looks for a TimeMove platform with makeChild set, casting down from 3 units above and
        // then up from 3 units below, 6 units each way; the hit collider must lie within 10 units
        // of remoteOrigin. On success the player is parented there, linked through TimeMoveHelper,
        // and the parent returned; otherwise null.
        RaycastHit floorTest = new RaycastHit();
        if (Physics.SphereCast(transform.position + upDir * 3, 0.6f, -upDir, out floorTest, 6, mask) && floorTest.collider.transform.parent != null && floorTest.collider.transform.parent.GetComponent<TimeMove>() && ((TimeMove)floorTest.collider.transform.parent.gameObject.GetComponent("TimeMove")).makeChild == true && Vector3.Distance(floorTest.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10)
        {
            transform.parent = floorTest.collider.transform.parent.transform;
            if (gameObject.GetComponent<TimeMoveHelper>() == null)
            {
                gameObject.AddComponent<TimeMoveHelper>();
            }
            GetComponent<TimeMoveHelper>().playerLookAt = floorTest.collider.gameObject.GetComponent<TimeMoveHelper>();
            return transform.parent;
        }
        else
        {
            if (Physics.SphereCast(transform.position - upDir * 3, 0.6f, upDir, out floorTest, 6, mask) && floorTest.collider.transform.parent != null && floorTest.collider.transform.parent.GetComponent<TimeMove>() && ((TimeMove)floorTest.collider.transform.parent.gameObject.GetComponent("TimeMove")).makeChild == true && Vector3.Distance(floorTest.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10)
            {
                transform.parent = floorTest.collider.transform.parent.transform;
                if (gameObject.GetComponent<TimeMoveHelper>() == null)
                {
                    gameObject.AddComponent<TimeMoveHelper>();
                }
                GetComponent<TimeMoveHelper>().playerLookAt = floorTest.collider.gameObject.GetComponent<TimeMoveHelper>();
                return transform.parent;
            }
        }
        return null;
    }

    /// <summary>
    /// Requests a new up direction; a zero vector or a frozen player changes nothing. The player
    /// snaps to the new up when the space along -dir is clear, otherwise it turns at most lerpS ×
    /// fixed step radians per call until within 5°.
    /// </summary>
    public void SetUp(Vector3 dir, float lerpS = 30)
    {
        if (dir != Vector3.zero && !isFrozen)
        {
            tarUpDir = dir.normalized;
            
            if(dir != Vector3.up)
            {
                //only set the upDirReset timer when the up vector is initialized not back to default
                upDirReset = .1f;
            }

            // A change of up removes any punch and restores jumps; during a boost only tarUpDir is
            // updated.
            if (upDir != dir.normalized && !isBoosting)
            {
                if (currPunch != null)
                {
                    Destroy(currPunch);
                    ResetJumps();
                }

                if (!CheckWall(-dir))
                {
                    upDir = dir.normalized;
                }
                else
                {
                    // Targets more than 120° away are first aimed 90° aside: with up (0,1) and dir
                    // (0,-1) the interim target is (-1,0), and tarUpDir stays (0,-1) for later
                    // calls.
                    if(QuickAngle(upDir, dir) > 120)
                    {
                        dir = new Vector3(dir.y, -dir.x, 0);
                    }

                    upDir = Vector3.RotateTowards(upDir, dir.normalized, lerpS * Time.fixedDeltaTime, 0);

                    // Within 5° the rotation snaps onto the target.
                    if(QuickAngle(upDir, dir) < 5f)
                    {
                        upDir = dir.normalized;
                    }
                }

                // Only a fully reached direction is saved in lastUpDir.
                if (upDir == dir.normalized)
                {
                    lastUpDir = dir.normalized;
                }
            }
        }
    }

    /// <summary>
    /// forceTime is counted down at the end of FixedUpdate.
    /// </summary>
    public void SetForce(float newForceTime = .04f)
    {
        forceTime = newForceTime;
    }

    /// <summary>
    /// Ground probe run each physics step by the owner and each frame by remote copies. Landing,
    /// moving platforms and the double-jump refill happen when ground is found; otherwise the
    /// player is marked airborne, the body aligned to upDir and the coyote window started.
    /// </summary>
    void CheckGrounded()
    {
        RaycastHit hit = new RaycastHit();
        // Sphere of radius 0.6 cast from 0.5 above the centre for 1.3 units along -upDir.
        // CheckSlope only runs when the cast hit, and it also sets groundNorm and the body
        // rotation.
        if (Physics.SphereCast(transform.position + upDir * 0.5f, 0.6f, -upDir, out hit, 1.3f, mask) && !isJumping && !isFrozen && CheckSlope() <= 30)
        {
            // A boost prevents grounding on breakables and while its direction is within 45° of
            // upDir.
            if (!isBoosting || !((hit.transform.gameObject.GetComponent<Breakable>() != null) || (QuickAngle(upDir, boostDir) < 45)))
            {
                // The surface under the sphere must also face within 30° of up.
                if (QuickAngle(upDir, hit.normal) < 30)
                {
                    if (!isGrounded)
                    {
                        if (NetworkManager.instance == null || photonView.isMine)
                        {
                            // A landing while falling spawns dust at the ray hit, 5.6 lower in z.
                            if (RelVel().y < 0)
                            {
                                RaycastHit landHit = new RaycastHit();
                                if (Physics.Raycast(transform.position, -upDir, out landHit, 2.0f, mask))
                                {
                                    //Create particle effect

                                    GameObject particles = Instantiate(landingParticles, landHit.point - Vector3.forward * 5.6f, Quaternion.LookRotation(Vector3.forward, landHit.normal));
                                }

                                // On nearly level ground (within 10°) velocity keeps only world x
                                // and the body is placed on the hit point, offset by the
                                // collider's half height; this also sets position z to 0.
                                if (QuickAngle(hit.normal, upDir) < 10)
                                {
                                    myRigidbody.velocity = Vector3.Scale(myRigidbody.velocity, Vector3.right);
                                    transform.position = Vector3.right * transform.position.x + Vector3.up * (hit.point.y + collider.bounds.extents.y * Mathf.Sign(upDir.y));
                                }
                            }
                        }
                    }
                    isGrounded = true;

                    //Check for moving platform

                    Debug.DrawRay(hit.point, hit.normal, Color.blue, 0.5f);
                    if (NetworkManager.instance == null || photonView.isMine)
                    {
                        // Standing on a collider with no parent detaches the player; a TimeMove
                        // parent gets a TimeMoveHelper linked to the collider's.
                        if (hit.collider.transform.parent != null)
                        {
                            TimeMove TM = hit.collider.transform.parent.GetComponent<TimeMove>();
                            if (TM != null && TM.makeChild && transform.parent != hit.collider.transform.parent)
                            {
                                //Condition to avoid rapidly resetting if you're standing on the boundary between two platforms
                                transform.parent = hit.collider.transform.parent;

                                if (gameObject.GetComponent<TimeMoveHelper>() == null)
                                {
                                    gameObject.AddComponent<TimeMoveHelper>();
                                }
                                GetComponent<TimeMoveHelper>().playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
                            }
                        }
                        else if (transform.parent)
                        {
                            transform.parent = null;
                        }
                    }

                    // Touching ground refills the double jump when doubleJump is enabled.
                    if (doubleJump)
                    {
                        jumpRemaining = true;
                    }
                    return;
                }
            }
        }

        // hit.distance is 0 when the cast missed, and && stops before hit.transform is read.
        isCloseToGrounded = (hit.distance != 0 && !isJumping && hit.transform.gameObject.tag != "Breakable");

        // Airborne: groundNorm falls back to upDir and the body is turned to upDir.
        groundNorm = upDir;
        if(upDir == Vector3.up)
        {
            if (transform.rotation != Quaternion.identity)
            {
                transform.rotation = Quaternion.identity;
            }
        }
        else if (transform.rotation != Quaternion.LookRotation(Vector3.forward, upDir))
        {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
        }

        if (groundNorm != upDir)
        {
            groundNorm = upDir;
        }

        // First airborne step after standing: the take-off point is saved and both forgiveness
        // windows start at jumpForgive, unless the player left by jumping.
        if (isGrounded)
        {
            lastGroundedPosition = transform.position;
            if (!isJumping)
            {
                jumpBuffer = jumpForgive;
                slideBuffer = jumpForgive;
            }
        }

        // Leaving the ground detaches the owner from any moving platform.
        if (transform.parent)
        {
            if (NetworkManager.instance == null || photonView.isMine)
            {
                transform.parent = null;
            }
        }
        isGrounded = false;
        if (NetworkManager.playersIControl[playerNum]) StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
        maxJumpedHeight = 0;
    }

    /// <summary>
    /// Measures the angle between upDir and the surface up to 1.5 units straight below, sets
    /// groundNorm to that normal with z removed, and turns the body to match. Only static colliders
    /// or rigidbodies tagged Platform or Color Platform count; otherwise it returns 0 and aligns to
    /// upDir.
    /// </summary>
    float CheckSlope()
    {
        RaycastHit ground = new RaycastHit();
        if (Physics.Raycast(transform.position, -upDir, out ground, 1.5f, mask))
        {
            if (ground.rigidbody == null || ground.rigidbody.gameObject.tag == "Platform" || ground.rigidbody.gameObject.tag == "Color Platform")
            {
                groundNorm = Vector3.Scale(ground.normal, Vector3.up + Vector3.right);
                float angleCheck = QuickAngle(upDir, groundNorm);
                // A normal facing away from up is flipped so the angle stays within 0..90: 150°
                // becomes 30°.
                if (angleCheck > 90)
                {
                    groundNorm *= -1;
                    angleCheck = 180 - angleCheck;
                }

                Debug.DrawLine(transform.position, ground.point);
                Debug.DrawRay(ground.point, groundNorm * 4, playerColor);

                // Steeper than 30°: rays 1 unit behind and then ahead, by facing, look for ground
                // within 30° of world up, and the first found supplies groundNorm.
                if (angleCheck > 30)
                {
                    if (Physics.Raycast(transform.position - transform.right * (lookingRight ? 1 : -1), -upDir, out ground, 1.5f, mask)
                        && (ground.rigidbody == null || ground.rigidbody.gameObject.tag == "Platform" || ground.rigidbody.gameObject.tag == "Color Platform")
                        && Vector3.Angle(Vector3.up, ground.normal) <= 30)
                    {
                        Debug.DrawLine(transform.position - transform.right * (lookingRight ? 1 : -1), ground.point, Color.red);
                        groundNorm = Vector3.Scale(ground.normal, Vector3.up + Vector3.right);
                        angleCheck = QuickAngle(upDir, groundNorm);
                    }
                    else if (Physics.Raycast(transform.position + transform.right * (lookingRight ? 1 : -1), -upDir, out ground, 1.5f, mask)
                        && (ground.rigidbody == null || ground.rigidbody.gameObject.tag == "Platform" || ground.rigidbody.gameObject.tag == "Color Platform")
                        && Vector3.Angle(Vector3.up, ground.normal) <= 30)
                    {
                        Debug.DrawLine(transform.position + transform.right * (lookingRight ? 1 : -1), ground.point, Color.green);
                        groundNorm = Vector3.Scale(ground.normal, Vector3.up + Vector3.right);
                        angleCheck = QuickAngle(upDir, groundNorm);
                    }
                }

                if (NetworkManager.instance == null || photonView.isMine)
                {
                    // Rotation about z is the angle from world up signed by the normal's x:
                    // groundNorm (0.5, 0.866) gives -30°, which turns the body's up onto that
                    // normal.
                    transform.rotation = Quaternion.Euler(0, 0, QuickAngle(Vector3.up, groundNorm) * -1 * Mathf.Sign(groundNorm.x));
                }

                return angleCheck;
            }
        }
        groundNorm = upDir;
        if (upDir == Vector3.up)
        {
            transform.rotation = Quaternion.identity;
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
        }
        return 0;
    }

    //used for all punch players (and maybe single-instance characters)
    bool CheckStunCode(int newCode)
    {
        // Decides whether a hit lands despite invulnerability; a code equal to the current one
        // never does. From 0 up: remainder 5 mod 6 and 3 above the current (11 over 8), remainder
        // 4 and 4 above (10 over 6), or any code over a lightning stun (-2). Negative -2, -3 and
        // -4 always pass; -1 never does.
        if (newCode != stunCode) //Can't double-punch someone who's already stunned, to prevent accidental cancellation
        {
            if (newCode >= 0)
            {
                if (newCode % 6 == 5 && newCode - stunCode == 3)
                    return true;
                else if (newCode % 6 == 4 && newCode - stunCode == 4)
                    return true;
                else if (stunCode == -2)
                {
                    // Overriding a lightning stun also removes the TextureFastSwitch child.
                    TextureFastSwitch textStatus = GetComponentInChildren<TextureFastSwitch>();
                    if (textStatus != null)
                        Destroy(textStatus.gameObject);

                    return true;
                }
            }
            else //Normal hit immunity handling
            {
                if (newCode == -3)
                {
                    return true;
                }
                else if(newCode == -4)
                {
                    return true;
                }

                else if(newCode == -2)
                {
                    return true; //Always overrides
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Turns off collisions between this player and other and records it: the search stops at the
    /// first null slot, filling it, or at an existing entry; with every slot taken the array grows
    /// by one, so five distinct colliders give length 5.
    /// </summary>
    void AddIgnoredCollider(Collider other)
    {
        Physics.IgnoreCollision(collider, other);

        bool reposition = false;

        for (int i = 0; i < ignoredColliders.Length; i++)
        {
            if (ignoredColliders[i] == null)
            {
                ignoredColliders[i] = other;
                reposition = true;
                i = ignoredColliders.Length;
            }
            else if (ignoredColliders[i] == other)
            {
                reposition = true;
                i = ignoredColliders.Length;
            }
        }

        if (!reposition)
        {
            Collider[] newArr = new Collider[ignoredColliders.Length + 1];

            for (int i = 0; i < ignoredColliders.Length; i++)
            {
                newArr[i] = ignoredColliders[i];
            }
            newArr[ignoredColliders.Length] = other;

            ignoredColliders = newArr;
        }
    }

    
    /// <summary>
    /// Tints the skeleton with newColor; for costumeCode CLON it is kept at white (1,1,1,1) while
    /// playerColor still changes.
    /// </summary>
    public void setColor(Color newColor)
    {
        myAnimation = sprite.GetComponent<SkeletonAnimation>();

        playerColor = newColor;
        if (costumeCode != "CLON")
        {
            myAnimation.skeleton.R = playerColor.r;
            myAnimation.skeleton.G = playerColor.g;
            myAnimation.skeleton.B = playerColor.b;
            myAnimation.skeleton.A = playerColor.a;
        }
        else
        {
            myAnimation.skeleton.R = 1;
            myAnimation.skeleton.G = 1;
            myAnimation.skeleton.B = 1;
            myAnimation.skeleton.A = 1;
        }
    }

    /// <summary>
    /// Copies movement state into Animator parameters each frame.
    /// </summary>
    void UpdateState()
    {
        if (isStunned)
        {
            // stunDir is x velocity times facing, positive when knocked the way the player faces.
            animController.SetFloat("stunDir", myRigidbody.velocity.x * GetLookingRight());
        }

        animController.SetBool("stunned", isStunned);

        // moving reads 0 during the attack cooldown.
        animController.SetFloat("moving", attackTimer > 0 ? 0 : isMoving);

        if (maxWalk != startMaxWalk)
        {
            animController.SetBool("superSpeed", true);
        }
        else
        {
            animController.SetBool("superSpeed", false);
        }

        // falling is set below a relative y of -1 in the air, or while bounced.
        if ((RelVel().y < -1 && !isGrounded) || isBounced)
        {
            animController.SetBool("falling", true);
        }
        else
        {
            animController.SetBool("falling", false);
        }

        // tauntNum goes back to -1 once the taunt ends.
        if (!isTaunting && animController.GetInteger("tauntNum") != -1)
        {
            animController.SetInteger("tauntNum", -1);
        }

        animController.SetBool("grounded", isGrounded);
    }

    /// <summary>
    /// Outside scenes whose name contains Menu, kills a player 25 units left or right of the camera
    /// or 20 below or above it, telling the GameManager first; the angles passed are 90, 270, 0 and
    /// 180 for left, right, below and above.
    /// </summary>
    private void CheckDead()
    {
        if(!Application.loadedLevelName.Contains("Menu"))
        {
            Transform screenCam = Camera.main.transform;
            if (screenCam != null)
            {
                if (screenCam.position.x - transform.position.x >= 25)
                {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 90);
                }
                if (screenCam.position.x - transform.position.x <= -25)
                {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 270);
                }
                else if (screenCam.position.y - transform.position.y >= 20)
                {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 0);
                }
                else if (screenCam.position.y - transform.position.y <= -20)
                {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 180);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the player with a flying ghost after a super punch from otherPos, then kills
    /// without particles after a short delay; the dying flag makes it run once per copy.
    /// </summary>
    [PunRPC]
    public void SuperPunch(Vector3 otherPos, bool isRemote = false)
    {
        if (!dying)
        {
            dying = true;

            GameObject spawnedGhost = Instantiate(ghost, transform.position, transform.rotation);

            GameObject currSprite = null;

            CostumesManager cm = GameObject.Find("_GameManager").GetComponent<CostumesManager>();

            // Find correct sprite to use
            
            foreach (MeshRenderer m in spawnedGhost.GetComponentsInChildren<MeshRenderer>())
            {
                // Picks GhostVal or GhostHue by the costume's skeleton and disables every ghost
                // renderer; the chosen sprite's animation is re-enabled below while its renderer
                // stays off.
                if (m.gameObject.name == "GhostVal" && cm.GetCostume(playerNum).femaleSkeleton)
                {
                    currSprite = m.gameObject;
                }
                else if (m.gameObject.name == "GhostHue" && !cm.GetCostume(playerNum).femaleSkeleton)
                {
                    currSprite = m.gameObject;
                }

                m.enabled = false;
                if (m.GetComponent<SkeletonAnimation>())
                    m.GetComponent<SkeletonAnimation>().enabled = false;
            }
            
            // Correct sprite is now in currSprite
            // and all other sprites disabled

            SkeletonAnimation spriteAnimation = currSprite.GetComponent<SkeletonAnimation>();
            AnimationSetter animSetter = currSprite.GetComponent<AnimationSetter>();
            TimeMove timeMove = spawnedGhost.GetComponent<TimeMove>();
            currSprite.GetComponent<MeshRenderer>().enabled = false;

            // OutFaceFront is chosen when the player faces away from the attacker (right of it
            // facing right, or left of it facing left), OutFaceBack otherwise.
            spriteAnimation.enabled = true;

            // Begin punched animation

            animSetter.ChangeCurrentAnimation((transform.position.x > otherPos.x && IsLookingRight()) || (transform.position.x < otherPos.x && !IsLookingRight()) ? AnimationSetter.OutFaceFront : AnimationSetter.OutFaceBack);

            // Adjust velocity based on orientation

            if (transform.position.x < otherPos.x)
            {
                // The ghost's first movement is mirrored in x when the attacker is to the right.
                timeMove.movements[0].linearMovement.direction = new Vector3(-timeMove.movements[0].linearMovement.direction.x, timeMove.movements[0].linearMovement.direction.y);
            }

            // Flip ghost based on direction

            if (!IsLookingRight())
            {
                spawnedGhost.transform.localScale = new Vector3(-spawnedGhost.transform.localScale.x, spawnedGhost.transform.localScale.y, spawnedGhost.transform.localScale.z);
            }

            // Activate timeMove

            timeMove.enabled = true;
            
            // Hook up spriteAnimation to animSetter

            animSetter.InitializeFromOutside(playerNum, spriteAnimation);

            // Figure out outward direction of hit

            float angle = Vector3.Angle(Vector3.up, transform.position - otherPos);

            // Outward angle from world up, signed by side: directly right of the attacker gives
            // 90, directly left gives -90.
            if (transform.position.x < otherPos.x) angle = -angle;

            // Relayed before Kill so other clients spawn the same ghost.
            if (NetworkManager.instance != null && !isRemote)
            {
                photonView.RPC("SuperPunch", PhotonTargets.Others, otherPos, true);
            }

            // waitForIt hides the player and delays destruction by 0.2 s.
            Kill(transform.position, angle, noParticles: true, waitForIt: true);
        }
    }
    
    /// <summary>
    /// Ends a life, or deflects it under bounce or god mode. Runs offline, on the owner, which
    /// relays to others, and on copies that receive the relay.
    /// </summary>
    [PunRPC]
    public void Kill(Vector3 deathPos, float angleOfEffect = 0, bool fell = false, bool caught = false, bool noParticles = false, bool waitForIt = false, bool isRemote = false)
    {
        if (NetworkManager.instance == null || photonView.isMine | isRemote)
        {

            Transform screenCam = null;

            if (NetworkManager.instance != null && photonView.isMine)
            {
                photonView.RPC("Kill", PhotonTargets.Others, deathPos, angleOfEffect, fell, caught, noParticles, waitForIt, true);
            }

            // Counts every call while a BowhemothManager exists, bounced and god-mode calls
            // included.
            if(BowhemothManager.bowhemothManager != null)
            {
                BowhemothManager.deaths++;
            }

            // Effects for a call with bounce off and god mode off: normal time speed is restored
            // if the player was in a PowerupsController switch, particles are shown and King of
            // the Hill is told.
            if (bounce == false && !godMode)
            {
                if(GameObject.Find("_LevelManager").GetComponent<PowerupsController>().IsSwitching(playerNum))
                {
                    Time.timeScale = 1;
                }
                screenCam = Camera.main.transform;
                Vector3 usePos = deathPos;
                // The burst is clamped to within 23 units across and 13 up or down of the camera,
                // so a death at camera x + 40 shows at camera x + 23, and placed 6 lower in z.
                if (!noParticles && screenCam != null)
                {
                    usePos.x = Mathf.Max(usePos.x, screenCam.position.x - 23);
                    usePos.x = Mathf.Min(usePos.x, screenCam.position.x + 23);
                    usePos.y = Mathf.Max(usePos.y, screenCam.position.y - 13);
                    usePos.y = Mathf.Min(usePos.y, screenCam.position.y + 13);

                    usePos.z -= 6;

                    // Both bursts are turned by angleOfEffect, parented to the camera and tinted
                    // with the player's colour; they are stopped before the colour is set and
                    // played afterwards.
                    GameObject[] depGOs = new GameObject[2] { Instantiate(deathParticles1, usePos, Quaternion.identity), Instantiate(deathParticles2, usePos, Quaternion.identity) };
                    GameObject gameManagerObject = gameManager.gameObject;
                    foreach(GameObject dgo in depGOs)
                    {
                        dgo.transform.Rotate(Vector3.right, 270);
                        dgo.transform.Rotate(Vector3.up, angleOfEffect);
                        dgo.transform.parent = screenCam;
                        dgo.GetComponent<ParticleSystem>().Stop();
                        dgo.GetComponent<ParticleSystem>().startColor = gameManagerObject.GetComponent<CostumesManager>().GetColor(playerNum);
                    }
                
                
                    depGOs[0].GetComponent<ParticleSystem>().startSize = 3f;

                    foreach (GameObject dgo in depGOs)
                    {
                        dgo.GetComponent<ParticleSystem>().Play();
                    }
                }

                // In King of the Hill the Hill is told which player and local slot died.
                GameObject Hill = GameObject.Find("Hill");
                if (Hill)
                {
                    int localNum = GetComponent<PlayerInput>().GetLocalNum();
                    Hill.GetComponent<KingOfTheHill>().PlayerDies(playerNum, localNum);
                }
            }

            if (tauntSound != null)
                tauntSound.Stop();

            // With bounce armed, a fall launches the player by bounceForce with x toward the
            // facing and restarts bounceTimer at 1.
            if (bounce && fell)
            {
                float xVel = lookingRight ? 1 : -1;
                myRigidbody.velocity = new Vector3(bounceForce.x * xVel, bounceForce.y, 0);

                bounceTimer = 1;
            }
            else if (godMode)
            {
                // God mode: a caught player is moved right in 0.5 steps from camera offset (-11,
                // 8) until a forward ray hits a Backplane-tagged object; a fall returns to the
                // last ground position at rest.
                if (Camera.main != null) screenCam = Camera.main.transform;
                if (caught && screenCam != null)
                {
                    Vector3 placePos = screenCam.position + new Vector3(-11, 8, 10);
                    bool placeFound = false;
                    while (!placeFound && placePos.y < screenCam.position.y + 10)
                    {
                        RaycastHit placeRay = new RaycastHit();

                        if (Physics.Raycast(placePos + new Vector3(0, 0, -10), Vector3.forward, out placeRay))
                        {
                            if (placeRay.collider.gameObject.tag == "Backplane")
                            {
                                placeFound = true;
                            }
                            else
                            {
                                placePos += new Vector3(.5f, 0, 0);
                            }
                        }
                    }

                    transform.position = placePos;
                }
                if (fell)
                {
                    transform.position = lastGroundedPosition;
                    myRigidbody.velocity = Vector3.zero;
                }
            }
            else
            {
                // Real death: this player's extra punch and platform data are cleared, then stats
                // are written and the object destroyed, at once or through WaitToKill.
                GameObject.Find("_LevelManager").GetComponent<PowerupsController>().extraPunch[playerNum] = false;
                Platform.ClearPlayerData(playerNum);

                if (waitForIt)
                {
                    StartCoroutine(WaitToKill(fell));
                }
                else
                {
                    if (NetworkManager.playersIControl[playerNum])
                    {
                        StatTracker.ModStat("numDeath", 1);
                        if (fell) StatTracker.ModStat("numDeathFall", 1);
                        if (gameManager.gameMode == 5) StatTracker.ModStat("numDeathBowhemoth", 1);
                    }
                    gameManager.playersAlive[playerNum] = false;
                    gameManager.playerStats[playerNum].numDeath++;
                    gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Delayed destruction for SuperPunch: every renderer is hidden, then after 0.2 s of scaled
    /// time the same stat updates as an immediate death run.
    /// </summary>
    IEnumerator WaitToKill(bool fell)
    {
        foreach(Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }

        yield return new WaitForSeconds(0.2f);

        if (NetworkManager.playersIControl[playerNum])
        {
            StatTracker.ModStat("numDeath", 1);
            if (fell) StatTracker.ModStat("numDeathFall", 1);
            if (gameManager.gameMode == 5) StatTracker.ModStat("numDeathBowhemoth", 1);
        }
        gameManager.playersAlive[playerNum] = false;
        gameManager.playerStats[playerNum].numDeath++;
        gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
        Destroy(gameObject);
    }

    /// <summary>
    /// Per-frame state for copies owned by another client: mirrors the owner's timers, grounding,
    /// boost end and invulnerability blink without steering, and only caps fall speed in world y.
    /// </summary>
    private void UpdateRemote()
    {
        if (isFrozen)
        {
            if (frozenTimer > 0)
            {
                frozenTimer -= Time.deltaTime;
            }
            else if (frozenTimer != -1)
            {
                Unfreeze();
            }
        }
        else
        {
            if (attackTimer > 0 && currPunch == null && !waitForGrounded)
            {
                attackTimer -= Time.deltaTime;
            }

            if (doubleJumpBuffer > 0)
            {
                doubleJumpBuffer -= Time.deltaTime;
            }

            if (waitForGrounded && currPunch == null)
            {
                // Unlike Update, this reads world y velocity instead of relative velocity.
                if (myRigidbody.velocity.y <= 1 || Vector3.Angle(groundNorm, upDir) > 5)
                {
                    waitForGrounded = !isGrounded;
                }
            }
        }

        //check grounded switch
        CheckGrounded();

        //end boost

        if (isBoosting)
        {
            boostTime -= Time.deltaTime;
            if (boostTime <= 0)
            {
                isBoosting = false;
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                {
                    p.enableEmission = false;
                }
            }

            //Too steep headbutt
            if (boostDir.y < 0 && !CheckWall(RelToWorld(boostDir.normalized * boostSpeed)))
            {
                // A downward boost also ends as soon as its path is blocked.
                isBoosting = false;
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
                {
                    p.enableEmission = false;
                }
            }
        }
        myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, Mathf.Max(myRigidbody.velocity.y, -maxFall), myRigidbody.velocity.z);

        if (isStunned)
        {
            if (!waitForGrounded)
                stunTimer -= Time.deltaTime;
            if (stunTimer <= 0)
                isStunned = false;
        }

        Camera screenCam = Camera.main;
        if (screenCam != null)
        {
            Transform camTransform = screenCam.transform;
            if (camTransform != null)
            {
                if (transform.position.x < camTransform.position.x - 22.5 || transform.position.x > camTransform.position.x + 22.5 || transform.position.y < camTransform.position.y - 12.5 || transform.position.y > camTransform.position.y + 12)
                {
                    if (!outOfScreen)
                    {
                        outOfScreen = true;
                        cursor = Instantiate(outOfScreenCursor, transform.position - new Vector3(0, 0, 6), transform.rotation);
                        cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);
                        cursor.GetComponent<ColoredObject>().Initialize(gameObject);
                        cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));
                    }
                }
                if (outOfScreen && transform.position.x > camTransform.position.x - 22.5 && transform.position.x < camTransform.position.x + 22.5 && transform.position.y > camTransform.position.y - 12 && transform.position.y < camTransform.position.y + 12)
                {
                    outOfScreen = false;
                    if (cursor != null)
                        Destroy(cursor);
                }
            }
        }

        if (isTaunting)
        {
            tauntTimer -= Time.deltaTime;
            if (tauntTimer <= 0)
            {
                isTaunting = false;
            }
        }

        if (bounceTimer > 0 && !GameManager.instance.godCheat)
        {
            bounceTimer -= Time.deltaTime;
            if (bounceTimer <= 0)
            {
                bounce = false;
            }
        }

        if (stasisTimer > 0)
        {
            stasisTimer -= Time.deltaTime;
            // Remote copies also leave stasis on landing.
            if (stasisTimer <= 0 || isGrounded)
                isInStasis = false;
        }

        if (isBounced)
        {
            isJumping = false;
            if (myRigidbody.velocity.y <= 0)
            {
                isBounced = false;
            }
        }

        //immuneTimer
        if (invulnTimer > 0)
        {
            invulnTimer -= Time.deltaTime;

            if (!isStunned && immuneTimer <= 0)
            {
                immuneTimer = 0.02f;

                float zPos = sprite.transform.localPosition.z > -10 ? -100.0f : -2.75f + playerNum / 100.0f;

                foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
                {
                    if (m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
                    {
                        m.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, zPos);
                    }
                }
            }
            else if (immuneTimer > 0)
            {
                immuneTimer -= Time.deltaTime;
            }

            if (invulnTimer <= 0)
            {
                foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
                {
                    if (m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
                    {
                        m.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + playerNum / 100.0f);
                    }
                }
                immuneTimer = 0;
            }
        }

        //rotate to face walking direction

        if (Time.timeScale > 0.01f)
        {
            if (lookingRight)
            {
                sprite.transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
            }
            else
            {
                sprite.transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
            }
        }
    }

    /// <summary>
    /// Applies a player number sent by the owner; out-of-range numbers are ignored. When it changes
    /// after Start, the sprites shift num/50 in z (0.06 for player 3) and the skeleton and costume
    /// are rebuilt as in Start. With poof in King of the Hill, a respawn effect in the player's
    /// colour appears.
    /// </summary>
    [PunRPC]
    private void SyncPlayerNum(int remoteNum, bool poof = false)
    {
        if (!IsValidPlayerNum(remoteNum))
            return;

        if (remoteNum != playerNum && costumeInitialized)
        {
            playerNum = remoteNum;
            MoveSpriteInZ(playerNum / 50.0f);

            foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
            {
                // Disable all sprites to prepare for costume initialization

                m.enabled = false;
                if (m.GetComponent<SkeletonAnimation>())
                    m.GetComponent<SkeletonAnimation>().enabled = false;

                if (m.gameObject.name == "ValSprite" && costumesManager.GetCostume(playerNum).femaleSkeleton)
                {
                    isVal = true;
                    sprite = m;
                    sprite.enabled = true;
                    sprite.GetComponent<SkeletonAnimation>().enabled = true;
                }
                else if (m.gameObject.name == "HueSprite" && !costumesManager.GetCostume(playerNum).femaleSkeleton)
                {
                    isVal = false;
                    sprite = m;
                    sprite.enabled = true;
                    sprite.GetComponent<SkeletonAnimation>().enabled = true;
                }
            }

            myAnimation = sprite.GetComponent<SkeletonAnimation>();
            animController = sprite.GetComponent<Animator>();

            //initialize costume
            costumesManager.WearCostume(playerNum, myAnimation);
            costumeCode = costumesManager.GetCharacterCode(playerNum);
        }

        if (poof && FindObjectOfType<KingOfTheHill>())
        {
            GameObject respawn = Instantiate(FindObjectOfType<KingOfTheHill>().respawnAnimation, transform.position, Quaternion.identity);
            if (!costumesManager)
            {
                costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
            }
            respawn.GetComponent<SpriteRenderer>().color = costumesManager.GetColor(playerNum);
        }
    }

    /// <summary>
    /// Valid numbers run from 0 to one below the length of NetworkManager.playersIControl and must
    /// also index playerStats when it exists: with four entries in each, 0 to 3 pass.
    /// </summary>
    private bool IsValidPlayerNum(int num)
    {
        if (num < 0 || num >= NetworkManager.playersIControl.Count())
            return false;
        return gameManager == null || gameManager.playerStats == null || num < gameManager.playerStats.Count();
    }

    /// <summary>
    /// Restores the double jump and clears the attack cooldown and landing lock; isBounce also
    /// enters the bounced state like Bounce, and resetAttack removes the current punch.
    /// </summary>
    public void ResetJumps(bool isBounce = false, bool resetAttack = false)
    {
        jumpRemaining = true;
        waitForGrounded = false;
        attackTimer = 0;
        if (isBounce)
        {
            isBounced = true;
            isGrounded = false;
            animController.SetTrigger("jump");
            sprite.GetComponent<SkeletonAnimation>().GetComponent<AnimationSetter>().ForceUpdate();
        }
        if (resetAttack)
        {
            if (currPunch != null)
            {
                Destroy(currPunch);
            }
        }
    }

    /// <summary>
    /// Enters the bounced state: airborne, double jump restored, jump animation forced, punch
    /// removed; FixedUpdate clears it at the top of the arc.
    /// </summary>
    public void Bounce()
    {
        isBounced = true;
        isGrounded = false;
        jumpRemaining = true;
        animController.SetTrigger("jump");
        sprite.GetComponent<SkeletonAnimation>().GetComponent<AnimationSetter>().ForceUpdate();
        if (currPunch != null)
        {
            Destroy(currPunch);
        }
    }

    /// <summary>
    /// Arms bounce with the launch force Kill uses on a fall.
    /// </summary>
    public void Bouncer(Vector3 force)
    {
        bounce = true;
        bounceForce = force;
    }

    /// <summary>
    /// Stores input magnitude, forced to 0 during the attack cooldown unless the landing lock is
    /// on.
    /// </summary>
    public void setMoving(float moving)
    {
        isMoving = attackTimer > 0 && !waitForGrounded ? 0 : Mathf.Abs(moving);
    }

    /// <summary>
    /// While both are set, the cooldown does not tick until the landing lock clears on the ground.
    /// </summary>
    public void SetAttackTimer(float newTimer, bool newGrounded)
    {
        attackTimer = newTimer;
        waitForGrounded = newGrounded;
    }

    public float GetAttackTimer()
    {
        return attackTimer;
    }

    /// <summary>
    /// Also true when the probe reached ground that grounding refused.
    /// </summary>
    public bool GetGrounded()
    {
        return isGrounded || isCloseToGrounded;
    }

    public bool GetBoosting()
    {
        return isBoosting;
    }

    public bool GetFrozen()
    {
        return isFrozen;
    }

    /// <summary>
    /// Priority of the live punch, or -1 when there is none.
    /// </summary>
    public int GetCurrPunch()
    {
        return currPunch == null || currPunch.GetComponent<Punch>() == null ? -1 : currPunch.GetComponent<Punch>().priority;
    }

    /// <summary>
    /// True only for a networked copy owned by another client.
    /// </summary>
    public bool GetIsRemote()
    {
        return NetworkManager.instance != null && !photonView.isMine;
    }

    public Rigidbody GetRigidbody()
    {
        return myRigidbody;
    }

    public void GodModeOn()
    {
        godMode = true;
    }

    public void GodModeOff()
    {
        godMode = false;
    }

    public Vector3 getGroundNorm()
    {
        return groundNorm;
    }

    public Vector3 GetUpDir()
    {
        return upDir;
    }

    /// <summary>
    /// Adds zOffset to the world z of ValSprite and HueSprite; repeated calls add up.
    /// </summary>
    public void MoveSpriteInZ(float zOffset)
    {
        foreach(MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            if(m.gameObject.name == "ValSprite" || m.gameObject.name == "HueSprite")
            {
                m.transform.position = m.transform.position + new Vector3(0
                  , 0, zOffset);
            }
        }
    }

    public SkeletonAnimation GetAnimation()
    {
        return myAnimation;
    }

   /// <summary>
   /// Switches between ValSprite and HueSprite by the given flag instead of the costume's and
   /// reapplies the costume.
   /// </summary>
   public void SetGender(bool female)
    {

        costumesManager = gameManager.GetComponent<CostumesManager>();

        foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            // Disable all sprites to prepare for costume initialization

            m.enabled = false;
            if (m.GetComponent<SkeletonAnimation>())
                m.GetComponent<SkeletonAnimation>().enabled = false;

            if (m.gameObject.name == "ValSprite" && female)
            {
                sprite = m;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
            else if (m.gameObject.name == "HueSprite" && !female)
            {
                sprite = m;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }

        myAnimation = sprite.GetComponent<SkeletonAnimation>();
        animController = sprite.GetComponent<Animator>();

        //initialize costume
        costumesManager.WearCostume(playerNum, myAnimation);
    }

    /// <summary>
    /// Enters stasis for time seconds, blocking control and the friction passes.
    /// </summary>
    public void LaunchPad(float time)
    {
        stasisTimer = time;
        isInStasis = true;
    }

    /// <summary>
    /// Dresses the player as tempPlayerNum: that player's skeleton sprite is enabled,
    /// AnimationSetter is told to mimic, and the costume is worn with both numbers.
    /// </summary>
    public void Mimic(int tempPlayerNum, bool superPunch)
    {
        foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>())
        {
            // Disable all sprites to prepare for costume initialization

            m.enabled = false;
            if (m.GetComponent<SkeletonAnimation>())
                m.GetComponent<SkeletonAnimation>().enabled = false;

            if (m.gameObject.name == "ValSprite" && costumesManager.GetCostume(tempPlayerNum).femaleSkeleton)
            {
                sprite = m;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
            else if (m.gameObject.name == "HueSprite" && !costumesManager.GetCostume(tempPlayerNum).femaleSkeleton)
            {
                sprite = m;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }

        AnimationSetter animSetter = sprite.GetComponent<AnimationSetter>();
        if (animSetter)
        {
            animSetter.MimicryOverride(tempPlayerNum);
        }
        myAnimation = sprite.GetComponent<SkeletonAnimation>();
        // tauntNum is read from the old Animator before switching, so a running taunt restarts on
        // the new one.
        int tauntNum = animController.GetInteger("tauntNum");
        animController = sprite.GetComponent<Animator>();

        //initialize costume
        costumesManager.WearCostume(playerNum, myAnimation, tempPlayerNum, null, superPunch);

        //if taunting, then taunt!
        if(isTaunting)
        {
            animController.SetInteger("tauntNum", tauntNum);
            animController.SetTrigger("taunt");
        }
    }

    /// <summary>
    /// Unsigned angle in degrees, 0 to 180, from the normalised dot product: perpendicular vectors
    /// give 90, opposite ones 180. A zero-length argument divides 0 by 0 and gives NaN, so every
    /// comparison on the result is false.
    /// </summary>
    float QuickAngle(Vector3 a, Vector3 b)
    {
        return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z))) * Mathf.Rad2Deg;
    }

    //converts and/or gets relative velocity for the most part
    public Vector2 RelVel(Vector3 vel)
    {
        // x is the component along the tangent (upDir.y, -upDir.x) and y the component along
        // upDir: with upDir (1,0), world (0,5) becomes (-5,0).
        return new Vector2(
            vel.x * upDir.y + vel.y * -upDir.x,
            vel.x * upDir.x + vel.y * upDir.y);
    }

    //gets relative velocity
    public Vector2 RelVel()
    {
        // Current rigidbody velocity in the relative frame.
        return RelVel(myRigidbody.velocity);
    }

    /// <summary>
    /// Treats (x, y) as a world vector; the result's z is 0.
    /// </summary>
    public Vector3 RelVel(float x, float y)
    {
        return RelVel(new Vector3(x, y));
    }

    public Vector3 RelToWorld(Vector2 rel)
    {
        // theta is the signed angle from world up to upDir, and the rotation undoes RelVel: with
        // upDir (1,0), theta is -90° and (-5,0) maps back to (0,5). Mathf.Sign(0) is 1, so upDir
        // (0,1) gives theta 0 and no change.
        float theta = Mathf.Acos(upDir.y / Mathf.Sqrt(upDir.x * upDir.x + upDir.y * upDir.y)) * Mathf.Sign(-upDir.x);

        return new Vector3(
            rel.x * Mathf.Cos(theta) - rel.y * Mathf.Sin(theta),
            rel.x * Mathf.Sin(theta) + rel.y * Mathf.Cos(theta));
    }

    /// <summary>
    /// z is dropped.
    /// </summary>
    Vector3 RelToWorld(Vector3 rel)
    {
        return RelToWorld(new Vector2(rel.x, rel.y));
    }

    public Vector3 RelToWorld(float x, float y)
    {
        return RelToWorld(new Vector2(x, y));
    }

    private void OnDrawGizmos()
    {

    }
}
