/*
 * Opens and closes two shell objects on alternating timers while the Breakable has health left. At
 * each change it plays the Contract or Expand animation and sound and slides the shells between
 * fixed local positions. The collider is enabled as the shells open and disabled only once a close
 * has finished.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class Clamper : MonoBehaviour {

    public float openTime = 5f;

    public float closeTime = 5f;

    /// <summary>
    /// Seconds until the next change; zero at start means the cycle begins with a full openTime.
    /// </summary>
    public float toggleTimer = 0f;

    public GameObject leftShell;

    public GameObject rightShell;

    /// <summary>
    /// Runs from 0 to 1 over a second after each change; at 1 or more the shells are settled.
    /// </summary>
    private float moveTimer = 1f;

    private bool open = true;

    private Vector3 leftShellOpen = new Vector3(-2.5f, 0f, -0.1f);

    private Vector3 leftShellClosed = new Vector3(-1f, 0f, -0.1f);

    private Vector3 rightShellOpen = new Vector3(2.5f, 0f, -0.1f);

    private Vector3 rightShellClosed = new Vector3(1f, 0f, -0.1f);

    private SkeletonAnimation animation;
    private Breakable breakable;

    private AudioClip openClip;
    private AudioClip closeClip;

    private Collider myCollider;
    private AudioSource myAudioSource;

    // Use this for initialization
    void Start () {
        if (toggleTimer == 0)
        {
            toggleTimer = openTime;
        }

        animation = gameObject.GetComponent<SkeletonAnimation>();
        breakable = gameObject.GetComponent<Breakable>();
        openClip = SoundManager.GetClip("Enemy/ClamperOpen");
        closeClip = SoundManager.GetClip("Enemy/ClamperClose");

        myCollider = GetComponent<Collider>();
        myAudioSource = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update () {

        if (breakable.health > 0) {

            if (toggleTimer > 0)
            {
                toggleTimer -= Time.deltaTime;
            }
            else if (toggleTimer < 0)
            {
                animation.loop = false;
                if (open)
                {
                    open = false;
                    animation.AnimationName = "Contract";
                    // Added rather than assigned, so time overshot this frame comes off the next
                    // phase.
                    toggleTimer += closeTime;

                    myAudioSource.PlayOneShot(closeClip);
                }
                else
                {
                    myCollider.enabled = true;
                    open = true;
                    animation.AnimationName = "Expand";
                    toggleTimer += openTime;

                    myAudioSource.PlayOneShot(openClip);
                }
                moveTimer = 0;
            }
            if (moveTimer < 1)
            {
                moveTimer += Time.deltaTime;
                if (open)
                {
                    // Opening uses moveTimer*2, so the shells reach open in the first half second
                    // and Lerp holds them there.
                    leftShell.transform.localPosition = Vector3.Lerp(leftShellClosed, leftShellOpen, moveTimer * 2);
                    rightShell.transform.localPosition = Vector3.Lerp(rightShellClosed, rightShellOpen, moveTimer * 2);
                }
                else
                {
                    // Closing uses moveTimer*2-1, which is negative and clamped to 0 for the first
                    // half second, so the shells stay open and then close over the second half. At
                    // 0.75 the left shell is at (-1.75, 0, -0.1).
                    leftShell.transform.localPosition = Vector3.Lerp(leftShellOpen, leftShellClosed, moveTimer * 2 - 1);
                    rightShell.transform.localPosition = Vector3.Lerp(rightShellOpen, rightShellClosed, moveTimer * 2 - 1);
                }
            }
            else {
                // Runs every frame once the shells are settled: open shells loop Idle, closed ones
                // drop the collider.
                if (open)
                {
                    animation.loop = true;
                    animation.AnimationName = "Idle";
                }
                else {
                    myCollider.enabled = false;
                }
            }

        }

	}

}
