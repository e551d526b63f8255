/*
 * Drives a boss through scripted attack sets, where each set is a list of attacks spawned one
 * after another in a loop. Before the next attack fires, each attack's delay is added to a shared
 * countdown timer. Update counts that timer down, fires attacks through SpawnAttack, plays a
 * one-time taunt and releases frozen players when freezeTimer runs out. NextSet moves to the
 * following set, clears spawned attacks and passes the advance on to connected bosses. The Kill
 * coroutine plays the hit animation, spawns the hit effect and destroys the boss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss : MonoBehaviour {

    [System.Serializable]
    public class Attack {

        public GameObject prefab;

        /// <summary>
        /// When set, this step spawns nothing the first time it comes up and then clears the flag,
        /// so its prefab appears from the second loop on.
        /// </summary>
        public bool ignoreFirst;

        /// <summary>
        /// When set, the step fires only on a false-to-true change of animationTrigger once the
        /// timer has run out, not as soon as the timer runs out.
        /// </summary>
        public bool waitForTrigger;

        public Vector3 offset = Vector3.zero;

        public float delay = 1f;

        public string animation = "";

    }

    [System.Serializable]
    public class AttackSet {

        public float initialDelay = 1f;

        public float playerDelay = 0f;

        /// <summary>
        /// When set, the first attack's animation name is sent as an Animator trigger as the set
        /// begins or as players are released.
        /// </summary>
        public bool playAnimationAutomatically;

        public Attack[] set = new Attack[0];

    }

    public SkeletonAnimation animation;

    public Animator animator;

    public string idleAnim = "STUR_Floating";

    public string tauntAnim = "STUR_Taunt";

    public float tauntTime = 2f;

    public string hitAnim = "STUR_HitFront";

    public bool animationTrigger = false;

    public AttackSet[] attacks;

    public bool clearAttacks = false;

    public bool parentAttack = true;

    public GameObject hitEffect;

    public float hitEffectDelay = 0.25f;

    public float killDelay = 0.25f;

    /// <summary>
    /// Indexes into attacks[currSet].set and wraps to 0 after the last step, while currSet only
    /// grows, up to the last set.
    /// </summary>
    public int currAtk = 0;

    public int currSet = 0;

    /// <summary>
    /// Counts down to the next attack; SpawnAttack adds to it rather than resetting it, so time
    /// overshot in one frame comes off the next delay.
    /// </summary>
    public float timer = 0f;

    public float freezeTimer = 0f;



    public bool freezePlayerOnNext;

    public Boss[] connectedBosses;

    public bool enabled = true;

    private bool triggerArmed = true;

    /// <summary>
    /// Seconds until the skeleton returns to idleAnim; -10 marks that no return is pending.
    /// </summary>
    private float animTimer = -10f;

    private bool dying;

    /// <summary>
    /// True only while SpawnAttack runs; Kill waits for it to clear.
    /// </summary>
    private bool firing;

    private bool playersFrozen;

    private bool taunted = false;

    /// <summary>
    /// Spawned attacks are kept here only when clearAttacks is set, so NextSet or Kill can destroy
    /// them.
    /// </summary>
    private List<GameObject> shots = new List<GameObject>();

    // Use this for initialization
    void Start () {

		// Seeds both timers from whatever set and step the inspector values point at; players are
		// not frozen here.
		if (attacks[currSet] != null && attacks[currSet].set[currAtk] != null) {
            timer = attacks[currSet].initialDelay;
            freezeTimer = attacks[currSet].playerDelay;
        }

    }
	
	// Update is called once per frame
	void Update () {
        if (enabled)
        {
            if (!attacks[currSet].set[currAtk].waitForTrigger)
            {
                if (timer <= 0 && !dying)
                {
                    SpawnAttack();
                }
                else
                {
                    timer -= Time.deltaTime;
                }
            }
            else
            {
                if (timer <= 0f)
                {
                    // triggerArmed gives edge detection: a flag held true for several frames fires
                    // one attack, and the step can fire again only after the flag has gone false
                    // once.
                    if (triggerArmed && animationTrigger)
                    {
                        SpawnAttack();
                        triggerArmed = false;

                    }
                    else if (!triggerArmed && !animationTrigger)
                    {
                        triggerArmed = true;
                    }
                }
                else
                {
                    timer -= Time.deltaTime;
                }
            }

            // Players are released once, on the frame freezeTimer is at or below zero while they
            // are still frozen.
            if (freezeTimer <= 0f)
            {
                if (playersFrozen)
                {
                    FreezePlayers(false);
                    if (attacks[currSet].playAnimationAutomatically && attacks[currSet].set[0].animation != "" && animator != null) {

                        animator.SetTrigger(attacks[currSet].set[0].animation);

                    }
                }
            }
            else
            {
                freezeTimer -= Time.deltaTime;
            }

            // taunted is never cleared, so the taunt plays once, on the first frame the timer is
            // within tauntTime of the next attack.
            if (!taunted && timer <= tauntTime && tauntAnim != "")
            {
                taunted = true;
                if (animation != null) {

                    SoundManager.Play("Player/STUR/STURTaunt");

                    animation.AnimationName = tauntAnim;
                    animTimer = 1f;

                } else if (animator != null) {

                    animator.SetTrigger(tauntAnim);

                }
            }

            // The -10 bound keeps idle from being reassigned every frame once restored, and lets
            // hit animations, which set -10, stay in place.
            if (animation != null && animTimer <= 0 && animTimer > -10f)
            {
                animation.AnimationName = idleAnim;
                animTimer = -10f;
            }
            else if (animTimer > 0)
            {
                animTimer -= Time.deltaTime;
            }
        }
	}

    /// <summary>
    /// Advances to the next attack set unless already on the last one; in that case only the
    /// connected-boss and animation parts below run.
    /// </summary>
    public void NextSet(bool triggerOthers = true, bool triggerHit = true)
    {
        if (currSet < attacks.Length - 1)
        {
            currSet++;
            timer = attacks[currSet].initialDelay;
            currAtk = 0;
            if (freezePlayerOnNext)
            {
                freezeTimer = attacks[currSet].playerDelay;
                FreezePlayers();
            }
            // Attacks spawned as children are removed by destroying every child except the
            // skeleton animation's own object.
            if (parentAttack)
            {
                foreach (Transform t in transform)
                {
                    if (animation == null || t != animation.transform)
                    {
                        Destroy(t.gameObject);
                    }
                }
            }
            else if (clearAttacks)
            {
                foreach (GameObject go in shots)
                {
                    if (go != null)
                    {
                        Destroy(go);
                    }
                }
                shots.Clear();
            }
        }
        // Connected bosses are advanced with triggerOthers false, so they do not pass the call
        // back, and they take the automatic-animation branch below instead of the hit animation.
        triggerOthers = triggerOthers && connectedBosses != null;
        if (triggerOthers)
        {
            for (int i = 0; i < connectedBosses.Length; i++)
            {
                if (connectedBosses[i] != null)
                {
                    connectedBosses[i].NextSet(false);
                }
            }
        }
        if (triggerOthers)
        {
            if (triggerHit && animation != null && hitAnim != "")
            {
                animation.AnimationName = hitAnim;
                animTimer = -10f;
            }
            else if (triggerHit && animator != null && hitAnim != "")
            {
                animator.SetTrigger(hitAnim);
            }
        }
        else if (attacks[currSet].playAnimationAutomatically && attacks[currSet].set[0].animation != "" && animator != null)
        {
            animator.SetTrigger(attacks[currSet].set[0].animation);
        }
    }

    /// <summary>
    /// Freezes players when the boss is enabled at the start of its attack loop, if
    /// freezePlayerOnNext is set.
    /// </summary>
    public void SetEnabled(bool newEnabled)
    {
        enabled = newEnabled;
        if (enabled && freezePlayerOnNext && currAtk == 0)
        {
            FreezePlayers();
        }
    }

    /// <summary>
    /// Waits until no spawn is in progress, then sets dying so Update and SpawnAttack stop firing,
    /// plays the hit animation and clears tracked attacks. After hitEffectDelay it spawns the
    /// effect at the collider centre, and after killDelay more it destroys the boss.
    /// </summary>
    public IEnumerator Kill()
    {
        while (firing)
        {
            yield return new WaitForEndOfFrame();
        }
        dying = true;
        if (animation != null && hitAnim != "")
        {
            animation.AnimationName = hitAnim;
            animTimer = -10f;
        }
        else if (animator != null && hitAnim != "")
        {
            animator.SetTrigger(hitAnim);
        }

        if (clearAttacks)
        {
            foreach(GameObject go in shots)
            {
                if (go != null)
                {
                    Destroy(go);
                }
            }
            shots.Clear();
        }
        yield return new WaitForSeconds(hitEffectDelay);
        if (hitEffect != null)
        {
            Instantiate(hitEffect, GetComponent<Collider>().bounds.center, Quaternion.identity);
        }
        yield return new WaitForSeconds(killDelay);

        Destroy(gameObject);
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    private void FreezePlayers(bool freeze = true)
    {
        // Sets disableControl on every Player-tagged object that has a PlayerInput, and records
        // the state so Update knows to release them later.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < players.Length; i++)
        {
            PlayerInput input = players[i].GetComponent<PlayerInput>();
            if (input != null)
            {
                input.disableControl = freeze;
            }
        }
        playersFrozen = freeze;
    }

    private void SpawnAttack()
    {
        firing = true;
        if (!dying && attacks[currSet] != null && attacks[currSet].set[currAtk] != null)
        {
            // With ignoreFirst still set, nothing spawns and the flag clears, but the animation,
            // delay and index advance still happen.
            if (attacks[currSet].set[currAtk].prefab != null && !attacks[currSet].set[currAtk].ignoreFirst)
            {
                GameObject go = Instantiate(attacks[currSet].set[currAtk].prefab, transform.position + attacks[currSet].set[currAtk].offset, Quaternion.identity);
                if (parentAttack)
                {
                    go.transform.parent = transform;
                }
                if (clearAttacks)
                {
                    shots.Add(go);
                }
            }
            else if (attacks[currSet].set[currAtk].ignoreFirst)
            {
                attacks[currSet].set[currAtk].ignoreFirst = false;
            }
            // Called before currAtk advances, so the animation belongs to the step just fired.
            SetAnimation();
            timer += attacks[currSet].set[currAtk].delay;
            currAtk++;
            // Wraps to the first step: with three steps currAtk goes 0, 1, 2 and then back to 0.
            if (currAtk == attacks[currSet].set.Length)
            {
                currAtk = 0;
            }
        }
        firing = false;
    }

    /// <summary>
    /// Plays the step's animation on the skeleton when its data has an animation of that name.
    /// Otherwise it fires an Animator trigger of that name, unless layer 0 is already in that
    /// state.
    /// </summary>
    private void SetAnimation()
    {
        if (attacks[currSet].set[currAtk].animation != "")
        {
            if (animation != null && animation.skeleton.Data.FindAnimation(attacks[currSet].set[currAtk].animation) != null)
            {
                animation.AnimationName = attacks[currSet].set[currAtk].animation;
                return;
            }
            else if (animator != null && attacks[currSet].set[currAtk].animation != "")
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName(attacks[currSet].set[currAtk].animation))
                {
                    animator.SetTrigger(attacks[currSet].set[currAtk].animation);
                }
            }
        }
    }

}
