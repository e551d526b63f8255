/*
 * Hurts players that touch this object's collider or trigger, and optionally hurts Breakable
 * objects. Contact starts the Hit coroutine, which waits two physics steps and checks the cooldown
 * and any active shield among the child HitPlayer components. It then stuns the player with
 * knockback or kills them, restarts the cooldown, pauses a linked Chaser and spawns a hit
 * particle. A HitPlayer marked as a shield copies its Platform's active state into shieldActive
 * every frame.
 */
using UnityEngine;
using System.Collections;

public class HitPlayer : MonoBehaviour {

    public float hitCooldown = 0.1f;

    public bool stunPlayer = true;

    public float stunTime = 1f;

    public Vector2 stunDir = Vector2.right;

    public bool directional = true;

    public bool killPlayer = false;

    public bool damageBreakable = false;

    public float stunForce = 0f;

    public bool dirIsNormal = false;

    public bool resetJumps = false;

    public float waitOnHit = 0f;

    public bool disabled = false;

    public float shieldAngle = 180f;

    public GameObject hitParticle;

    public bool isShield = false;

    public bool shieldActive = false;

    public Chaser chaser;

    private Platform platform;

    private float cooldownTimer;
    
    private Collider myCollider;

	// Use this for initialization
	void Start () {
        // Stunning and killing exclude each other, and stunning wins.
        if (stunPlayer && killPlayer) {
            killPlayer = false;
        }
        // Options that need a companion component are turned off when that component is missing.
        if (isShield) {
            platform = gameObject.GetComponent<Platform>();
            if (platform == null) {
                isShield = false;
            }
        }
        if (waitOnHit > 0 && chaser == null) {

            chaser = gameObject.GetComponent<Chaser>();
            if (chaser == null) {
                waitOnHit = 0;
            }

        }
        myCollider = GetComponent<Collider>();
    }
	
	// Update is called once per frame
	void Update () {
        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
        }
        if (isShield) {
            shieldActive = platform.GetActive();
        }
	}

    /// <summary>
    /// Lets other code block hits for forceTime seconds.
    /// </summary>
    public void ForceCooldown(float forceTime)
    {
        cooldownTimer = forceTime;
    }

    IEnumerator Hit(MovementController player)
    {

        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        // Several contacts can start coroutines before any hit lands; rechecking the cooldown here
        // lets the first successful hit block the rest. player tests false when the contact had no
        // MovementController or it has been destroyed.
        if (cooldownTimer <= 0f && player && CheckShield(player.gameObject))
        {
            bool hit = false;

            if (dirIsNormal) {

                Collider myBase = myCollider;
                // Climbs the chain of ancestors that carry colliders, so the knockback points from
                // the topmost collider's centre to the player.
                while (myBase.transform.parent != null && myBase.transform.parent.GetComponent<Collider>() != null) {
                    myBase = myBase.transform.parent.GetComponent<Collider>();
                }

                stunDir = player.GetComponent<Collider>().bounds.center - myBase.bounds.center;

            }

            if (stunPlayer)
            {
                if (directional)
                {
                    // Knockback is stunDir scaled to stunForce, with its x mirrored by this
                    // object's x scale sign; the other form mirrors it toward the player's side
                    // instead. For example, stunDir (1, 1), force 10 and a player on the left give
                    // about (-7.07, 7.07).
                    hit = player.Hit(stunTime, Vector2.Scale(stunDir.normalized * stunForce, new Vector2(Mathf.Sign(transform.localScale.x), 1f)));
                }
                else
                {
                    hit = player.Hit(stunTime, Vector2.Scale(stunDir.normalized * stunForce, new Vector2(Mathf.Sign(player.transform.position.x - transform.position.x), 1f)));
                }
                
                if (resetJumps) {
                    player.ResetJumps(false);
                }
            }
            if (killPlayer)
            {
                player.Kill(player.transform.position);
            }
            // A kill restarts the cooldown even when Hit was not called.
            if (hit || killPlayer)
            {
                cooldownTimer = hitCooldown;
                if (waitOnHit > 0f && chaser != null)
                {
                    chaser.waitTimer = waitOnHit;
                }
                if (hitParticle != null)
                {
                    // The particle spawns at the midpoint of the two objects, 5.5 units toward
                    // negative z, jittered by up to 0.5 in x and y.
                    Instantiate(hitParticle, (player.transform.position + transform.position) / 2 - Vector3.forward * 5.5f +
                                Vector3.right * Random.Range(-0.5f, 0.5f) + Vector3.up * Random.Range(-0.5f, 0.5f), Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// Blocks the hit when another HitPlayer in this hierarchy is an active shield and the player
    /// lies within shieldAngle degrees of the line from this collider's centre to the shield's.
    /// With 45 degrees, a player 30 degrees off that line is blocked.
    /// </summary>
    private bool CheckShield(GameObject target) {

        HitPlayer[] hps = GetComponentsInChildren<HitPlayer>();

        foreach (HitPlayer hp in hps) {

            if (hp.gameObject != gameObject && hp.isShield && hp.shieldActive) {

                if (Vector3.Angle(hp.GetComponent<Collider>().bounds.center - myCollider.bounds.center, target.GetComponent<Collider>().bounds.center - myCollider.bounds.center) < hp.shieldAngle) {

                    return false;

                }

            }

        }

        return true;

    }

    void OnTriggerStay(Collider other)
    {
        // Contacts are ignored while time is stopped.
        if (Time.timeScale > 0f) {
            
            if (other.tag == "Player" && cooldownTimer <= 0)
            {
                StartCoroutine(Hit(other.gameObject.GetComponent<MovementController>()));
            }

            // Breakable hits do not wait for the cooldown but do restart it, which also delays the
            // next player hit.
            if (damageBreakable && other.tag == "Breakable")
            {
                Breakable b = other.gameObject.GetComponent<Breakable>();
                if (b != null)
                {
                    b.Hit();
                    cooldownTimer = hitCooldown;
                }
            }

        }

    }

    void OnCollisionStay(Collision other)
    {

        if (Time.timeScale > 0f)
        {

            if (other.gameObject.tag == "Player" && cooldownTimer <= 0)
            {
                StartCoroutine(Hit(other.gameObject.GetComponent<MovementController>()));
            }

            if (damageBreakable && other.gameObject.tag == "Breakable")
            {
                Breakable b = other.gameObject.GetComponent<Breakable>();
                if (b != null)
                {
                    b.Hit();
                    cooldownTimer = hitCooldown;
                }
            }
            
        }

    }

}
