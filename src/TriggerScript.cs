/*
 * Drives a level trigger that switches behaviours on its target objects when activated and
 * reverses the reversible ones when deactivated. Activation comes either from Player-tagged or
 * listed objects entering the collider, tracked in twenty fixed slots with an occupant count, or
 * from Hit when onPunch is set, which toggles the on flag and starts a cooldown. Update releases
 * occupants destroyed while inside, ticks the cooldown with quickening beeps, and clears the
 * animator's Activate/Disactivate bools once a non-idle state is reached. State changes are
 * forwarded through the NetworkAide only after PrepareNetwork has supplied one and while
 * NetworkManager.instance exists; calls made with commandFromAide set are not sent again.
 */
using UnityEngine;
using System.Collections;

public class TriggerScript : MonoBehaviour
{
    public bool triggerTimeMove;
    public bool triggerTimeMoveStop;
    public bool triggerSpawner;
    public bool triggerSuicide;
    public bool triggerDestroy;
    public bool triggerTimeScale;
    public bool toggleLasers;
    public bool toggleGravity;
    public bool triggerBoss;
    public bool stopCamera;
    public int changeToColour;
    public int returnToColour;
    /// <summary>
    /// When set, the component removes itself after its first activation, whether by entry or by
    /// punch.
    /// </summary>
    public bool onlyOnce;
    /// <summary>
    /// Selects punch mode: Hit responds only when this is set, and OnTriggerEnter/OnTriggerExit
    /// respond only when it is clear.
    /// </summary>
    public bool onPunch;
    public bool buttonSoundsEnabled = true;
    /// <summary>
    /// A negative value is replaced in Start by a random factor around 1 that is passed to every
    /// SoundManager.Play call.
    /// </summary>
    public float buttonSoundRandom = -0.2f;
    /// <summary>
    /// Length of the lockout Hit starts; AnimateEmitters also uses it to time the expand phase
    /// before the final 28/12 seconds.
    /// </summary>
    public float cooldownSeconds;
    /// <summary>
    /// When set, a punched trigger switches itself off when the cooldown reaches zero instead of on
    /// a second punch.
    /// </summary>
    public bool disactivateAfterCooldown;
    public CameraWaypoint waypointInfo;
    public GameObject[] usableByObjects;
    public GameObject[] targets;
    public Animator animator;
    public Animator[] emitters;
    public string[] buttonSounds;
    public GameObject spawnOnHit;
    /// <summary>
    /// Slots for the objects currently inside; insideBools marks which slots were filled, so Update
    /// can spot a marked slot whose object has since been destroyed.
    /// </summary>
    GameObject[] insideObjects = new GameObject[20];
    bool[] insideBools = new bool[20];
    /// <summary>
    /// Count of qualifying objects inside; the target effects in Activate and Disactivate run only
    /// while it is zero.
    /// </summary>
    int playersIn = 0;
    /// <summary>
    /// Punch-mode state, toggled by Hit and cleared when the cooldown ends if
    /// disactivateAfterCooldown is set.
    /// </summary>
    bool on = false;
    /// <summary>
    /// Stays -1 until PrepareNetwork assigns the index sent with trigger RPCs.
    /// </summary>
    int networkNum = -1;
    NetworkAide networkAide;

    /// <summary>
    /// Seconds left of the punch cooldown; Hit accepts a punch only when this is exactly zero,
    /// which Update ensures by clamping.
    /// </summary>
    public float cooldownCounter;
    /// <summary>
    /// Two-step flag: the first non-idle frame that finds a pending Activate/Disactivate bool sets
    /// it, and the next such frame clears the bools.
    /// </summary>
    bool animationWorking;

    void Start ()
    {
        // Hides any renderer on the trigger object at runtime.
        if (GetComponent<Renderer>())
        {
            GetComponent<Renderer>().enabled = false;
        }

        // Button sounds are only played for punch triggers, so entry triggers lose the flag here.
        buttonSoundsEnabled = buttonSoundsEnabled && onPunch;
        // Play is called with indices 0, 1 and 2 (on, beep, off), so any array not of length three
        // is replaced with the defaults.
        if (buttonSoundsEnabled && buttonSounds.Length != 3)
        {
            buttonSounds = new string[3] {
                "Environment/ButtonOn",
                "Environment/ButtonBeep",
                "Environment/ButtonOff"
            };
        }
        // For example, -0.2 becomes a random value between 0.8 and 1.2, fixed for the life of this
        // trigger.
        if (buttonSoundRandom < 0)
        {
            buttonSoundRandom = Random.Range(1 + buttonSoundRandom, 1 - buttonSoundRandom);
        }
    }

    void Update()
    {
        // Catches occupants destroyed while inside: their slot is still marked in insideBools but
        // the reference tests false, so the slot is released and the last release deactivates.
        if (playersIn > 0)
        {
            for (int i = 0; i < insideObjects.Length; i++)
            {
                if (insideBools[i] && !insideObjects[i])
                {
                    insideBools[i] = false;
                    playersIn--;

                    if (playersIn == 0)
                    {
                        Disactivate();
                    }
                }
            }
        }

        if (cooldownCounter > 0)
        {
            // Beeps quicken as the cooldown runs out: once per whole second above 3 s, every half
            // second from 1 to 3 s, every quarter second below 1 s. A beep plays when this frame's
            // decrement crosses a boundary; e.g. counter 2.52 with deltaTime 0.05 gives
            // floor(5.04)=5 against floor(4.94)=4, so it beeps.
            if (buttonSoundsEnabled)
            {
                if (cooldownCounter > 3)
                {
                    if (Mathf.Floor(cooldownCounter) != Mathf.Floor(cooldownCounter - Time.deltaTime))
                    {
                        SoundManager.Play(buttonSounds[1], false, buttonSoundRandom);
                    }
                }
                else if (cooldownCounter > 1)
                {
                    if (Mathf.Floor(cooldownCounter * 2f) != Mathf.Floor((cooldownCounter - Time.deltaTime) * 2f))
                    {
                        SoundManager.Play(buttonSounds[1], false, buttonSoundRandom);
                    }
                }
                else
                {
                    if (Mathf.Floor(cooldownCounter * 4f) != Mathf.Floor((cooldownCounter - Time.deltaTime) * 4f))
                    {
                        // Skips the crossing of zero itself, so the cooldown ending does not beep.
                        if (cooldownCounter - Time.deltaTime > 0)
                        {
                            SoundManager.Play(buttonSounds[1], false, buttonSoundRandom);
                        }
                    }
                }
            }

            cooldownCounter -= Time.deltaTime;
            if (cooldownCounter <= 0)
            {
                // Clamped to exactly zero because Hit only accepts punches when cooldownCounter ==
                // 0.
                cooldownCounter = 0;

                if (disactivateAfterCooldown)
                {
                    Disactivate();
                    // Clearing on means the next punch activates again.
                    on = false;
                }
            }
        }


        // The first frame that finds a non-idle state with a bool still set only sets
        // animationWorking; the next such frame clears both bools and resets it, so the transition
        // has been taken before the bools drop.
        if (animator)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
            {
                if (animator.GetBool("Disactivate") || animator.GetBool("Activate"))
                {
                    if (!animationWorking)
                        animationWorking = true;
                    else
                    {
                        animator.SetBool("Disactivate", false);
                        animator.SetBool("Activate", false);
                        animationWorking = false;
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only entry triggers react here, and only to objects accepted by CheckName.
        if (!onPunch && CheckName(other.gameObject))
        {
            // Activate runs before the count rises, so for the first entrant playersIn is still
            // zero and target effects fire; later entrants only repeat the animation, emitter,
            // spawn, camera, waypoint and network parts.
            Activate();
            playersIn++;

            // Stores the object in the first free slot; setting i to the length ends the loop.
            for (int i = 0; i < insideObjects.Length; i++)
            {
                if (!insideObjects[i])
                {
                    insideObjects[i] = other.gameObject;
                    insideBools[i] = true;
                    i = insideObjects.Length;
                }
            }

            if (onlyOnce)
            {
                // Destroy(this) removes only this component, leaving the collider and the targets
                // in place.
                Destroy(this);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!onPunch && CheckName(other.gameObject))
        {
            // The count drops before the check, so the last object to leave sees zero and
            // Disactivate reverses the target effects.
            playersIn--;

            // Frees the slot holding this object so Update does not release it a second time.
            for (int i = 0; i < insideObjects.Length; i++)
            {
                if (insideObjects[i] && insideObjects[i] == other.gameObject)
                {
                    insideObjects[i] = null;
                    insideBools[i] = false;
                    i = insideObjects.Length;
                }
            }

            if (playersIn == 0)
            {
                Disactivate();
            }
        }
    }

    /// <summary>
    /// commandFromAide marks a call relayed from the network, so the change is applied without
    /// being sent out again.
    /// </summary>
    public void Activate(bool commandFromAide = false)
    {
        if (emitters != null && emitters.Length > 0)
        {
            // Starts the emitter expand, jitter and retract sequence, timed by cooldownSeconds.
            StartCoroutine("AnimateEmitters");
        }

        if (animator)
        {
            // Disactivate is cleared before Activate is set so only one of the two bools stays on.
            animator.SetBool("Disactivate",false);
        }
        if (animator)
        {
            animator.SetBool("Activate", true);
        }

        if (buttonSoundsEnabled)
        {
            SoundManager.Play(buttonSounds[0], false, buttonSoundRandom);
        }

        if (spawnOnHit != null)
        {
            Instantiate(spawnOnHit, transform.position, Quaternion.identity);
        }

        if (NetworkManager.instance && !commandFromAide && networkAide != null)
        {
            networkAide.SendTriggerRPC(networkNum, true);
        }

        // Locks the level camera through the object named _LevelManager; Disactivate does not
        // unlock it.
        if (stopCamera)
        {
            GameObject.Find("_LevelManager").GetComponent<LevelManager>().lockCamera = true;
        }

        // Each effect applies only while playersIn is zero, that is for a punch or the first
        // entrant; destroyed targets test false and are skipped.
        foreach (var target in targets)
        {
            if (triggerTimeMove && playersIn == 0)
            {
                if (target && target.GetComponent<TimeMove>())
                {
                    target.GetComponent<TimeMove>().enabled = true;
                }
            }

            if (triggerTimeMoveStop && playersIn == 0)
            {
                if (target && target.GetComponent<TimeMove>())
                {
                    target.GetComponent<TimeMove>().enabled = false;
                }
            }

            if (triggerSpawner && playersIn == 0)
            {
                if (target && target.GetComponent<PrefabSpawner>())
                {
                    target.GetComponent<PrefabSpawner>().enabled = true;
                }
            }

            if (triggerSuicide && playersIn == 0)
            {
                if (target && target.GetComponent<Suicide>())
                {
                    target.GetComponent<Suicide>().enabled = true;
                }
            }

            if (triggerTimeScale && playersIn == 0)
            {
                if (target && target.GetComponent<TimeScale>())
                {
                    target.GetComponent<TimeScale>().enabled = true;
                }
            }

            if (triggerBoss && playersIn == 0)
            {
                if (target && target.GetComponent<Boss>())
                {
                    target.GetComponent<Boss>().SetEnabled(true);
                }
            }

            if (triggerDestroy && playersIn == 0)
            {
                if (target)
                {
                    Destroy(target);
                }
            }

            // changeToColour is one-based so zero means no change; e.g. 2 sets colour index 1.
            if (changeToColour > 0 && playersIn == 0)
            {
                if (target && target.GetComponent<Platform>())
                {
                    target.GetComponent<Platform>().SetColor(changeToColour - 1);
                }
            }

            // Lasers and gravity zones are toggled rather than set, so Disactivate flips them
            // back.
            if (toggleLasers && playersIn == 0)
            {
                if (target && target.GetComponent<Laser>())
                {
                    target.GetComponent<Laser>().enabled = !target.GetComponent<Laser>().enabled;
                }
            }

            if (toggleGravity && playersIn == 0)
            {
                if (target && target.GetComponent<ForceZone>())
                {
                    // For a target carrying a ForceZone, its Collider is what gets switched.
                    target.GetComponent<Collider>().enabled = !target.GetComponent<Collider>().enabled;
                }
            }
        }

        // Hands the waypoint to the LevelManager on every activation, not only the first.
        if (waypointInfo != null)
        {
            GameObject.Find("_LevelManager").GetComponent<LevelManager>().GetWaypoint(waypointInfo);
        }
    }

    /// <summary>
    /// Mirrors Activate only for the reversible effects (TimeMove, spawner, time scale, colour,
    /// lasers, gravity); suicide, boss, destroy, spawnOnHit and the camera lock are not undone.
    /// </summary>
    public void Disactivate(bool commandFromAide = false)
    {
        if (animator)
        {
            animator.SetBool("Activate", false);
        }
        if (animator)
        {
            animator.SetBool("Disactivate", true);
        }

        if (buttonSoundsEnabled)
        {
            SoundManager.Play(buttonSounds[2], false, buttonSoundRandom);
        }

        if (NetworkManager.instance && !commandFromAide && networkAide != null)
        {
            networkAide.SendTriggerRPC(networkNum, false);
        }

        // As in Activate, target effects need playersIn to be zero, which holds for the last exit,
        // for punches and for Update's cleanup.
        foreach (var target in targets)
        {
            if (triggerTimeMove && playersIn == 0)
            {
                if (target && target.GetComponent<TimeMove>())
                {
                    target.GetComponent<TimeMove>().enabled = false;
                }
            }

            if (triggerSpawner && playersIn == 0)
            {
                if (target && target.GetComponent<PrefabSpawner>())
                {
                    target.GetComponent<PrefabSpawner>().enabled = false;
                    target.GetComponent<PrefabSpawner>().initialSpawn = 0;
                }
            }

            if (triggerTimeScale && playersIn == 0)
            {
                if (target && target.GetComponent<TimeScale>())
                {
                    target.GetComponent<TimeScale>().enabled = false;
                }
            }
            
            // One-based like changeToColour; zero leaves the colour as it is.
            if (returnToColour > 0 && playersIn == 0)
            {
                if (target && target.GetComponent<Platform>())
                {
                    target.GetComponent<Platform>().SetColor(returnToColour - 1);
                }
            }

            if (toggleLasers && playersIn == 0)
            {
                if (target && target.GetComponent<Laser>())
                {
                    target.GetComponent<Laser>().enabled = !target.GetComponent<Laser>().enabled;
                }
            }

            if (toggleGravity && playersIn == 0)
            {
                if (target && target.GetComponent<ForceZone>())
                {
                    target.GetComponent<Collider>().enabled = !target.GetComponent<Collider>().enabled;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the punch was accepted, so a caller can tell a handled punch from one
    /// refused during the cooldown.
    /// </summary>
    public bool Hit()
    {
        // A punch is ignored while cooling down; a punch on a button that is on switches it off
        // unless disactivateAfterCooldown does that.
        if (onPunch && cooldownCounter == 0)
        {
            if (!on)
            {
                Activate();
                on = true;

                if (onlyOnce)
                {
                    // Destroy is deferred by Unity until the end of the frame, so the cooldown and
                    // the return below still run.
                    Destroy(this);
                }
            }
            else if (!disactivateAfterCooldown)
            {
                Disactivate();
                on = false;
            }
            // The cooldown starts on every accepted punch, whether it switched on or off; with
            // cooldownSeconds 5 the next punch is refused until Update counts down to zero.
            if (cooldownSeconds > 0)
            {
                cooldownCounter = cooldownSeconds;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Until this is called networkAide is null and trigger changes stay local.
    /// </summary>
    public void PrepareNetwork(int newNum, NetworkAide newAide)
    {
        networkNum = newNum;
        networkAide = newAide;
    }

    /// <summary>
    /// Accepts objects tagged Player, or objects whose name equals a listed object's name, with or
    /// without the (Clone) suffix Unity gives instantiated copies.
    /// </summary>
    private bool CheckName(GameObject otherObject)
    {
        if (otherObject.tag == "Player")
        {
            return true;
        }
        else
        {
            if (usableByObjects != null && usableByObjects.Length > 0)
            {
                foreach (var usableObject in usableByObjects)
                {
                    if (otherObject.name == usableObject.name || otherObject.name == usableObject.name + "(Clone)")
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Expands the emitters, switches them to jitter for the last 28/12 seconds of the cooldown,
    /// then retracts them; e.g. cooldownSeconds 5 gives about 2.67 s of expand and 2.33 s of
    /// jitter.
    /// </summary>
    IEnumerator AnimateEmitters()
    {
        if (emitters != null && emitters.Length > 0)
        {
            foreach (var emitter in emitters)
            {
                // Each phase clears the previous bool before setting the next, so each emitter
                // animator has one phase flag set at a time.
                emitter.SetBool("Retract", false);
                emitter.SetBool("Expand", true);
            }

            yield return new WaitForSeconds((cooldownSeconds - (28f / 12f)));

            foreach (var emitter in emitters)
            {
                emitter.SetBool("Expand", false);
                emitter.SetBool("Jitter", true);
            }

            yield return new WaitForSeconds((28f / 12f));

            foreach (var emitter in emitters)
            {
                emitter.SetBool("Jitter", false);
                emitter.SetBool("Retract", true);
            }
        }
    }
}
