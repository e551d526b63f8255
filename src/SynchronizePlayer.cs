/*
 * Keeps a networked player's copies in step through Photon. The owner sends its local position,
 * parent position, z rotation, facing and velocity, and each remote copy applies them. To hide
 * jumps, a remote copy keeps its sprite child where it was and eases it back toward its rest
 * offset each frame. FixedUpdate re-applies the last received velocity between updates.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Transform))]
[RequireComponent(typeof(Rigidbody))]
public class SynchronizePlayer : Photon.MonoBehaviour {
    MovementController player;
    bool isRemotePlayer;
    Vector2 tempV2 = Vector2.zero;
    Vector2 remoteOrigin;
    Vector3 tempPos = Vector3.zero;
    public bool interpolateSprite = true;
    public float lerpRate = 0.8f;
    public float jumpDist = 2f;
    Vector3 lastVelocity;

    public bool holdVelocity = true;

    Vector3 spriteOrigin;
    Vector3 tempSpritePos;
    float tempZ;

    Rigidbody myRigidbody;

    void Awake() {
        // With no NetworkManager, every player takes the owner path and none of the remote
        // smoothing runs.
        isRemotePlayer = gameObject.tag == "Player" && (!gameObject.GetComponent<MovementController>().photonView.isMine) && NetworkManager.instance != null;
        player = gameObject.GetComponent<MovementController>();

        spriteOrigin = player.sprite.transform.localPosition;
        tempZ = spriteOrigin.z;

        myRigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate () {
        if (isRemotePlayer) {
            if (holdVelocity) {
                myRigidbody.velocity = lastVelocity;
            }
        }
    }

    void Update () {
        if (isRemotePlayer) {
            // Offsets larger than jumpDist are dropped at once instead of eased.
            if (Vector3.Distance(player.sprite.transform.localPosition, spriteOrigin) > jumpDist) {
                player.sprite.transform.localPosition = new Vector3(spriteOrigin.x, spriteOrigin.y, player.sprite.transform.localPosition.z);
            }
        }
        
        if (isRemotePlayer) {
            if (interpolateSprite) {
                InterpolateSprite();
            }
        }
    }

    void InterpolateSprite () {
        tempZ = player.sprite.transform.localPosition.z;
        // With lerpRate 0.8 the offset keeps 20% per frame (e.g. 0.5, then 0.1, then 0.02), so the
        // speed depends on frame rate; z is kept.
        tempPos = Vector3.Lerp(player.sprite.transform.localPosition, spriteOrigin, lerpRate);
        player.sprite.transform.localPosition = new Vector3(tempPos.x, tempPos.y, tempZ);
    }
    
    void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            // We own this player: send the others our data
            tempV2 = new Vector2(transform.localPosition.x, transform.localPosition.y);
            stream.SendNext(tempV2);
            // A zero vector stands for no parent, so a parent exactly at world (0,0) is sent the
            // same way.
            tempV2 = (transform.parent != null) ? new Vector2(transform.parent.position.x, transform.parent.position.y) : Vector2.zero;
            stream.SendNext(tempV2);
            stream.SendNext(transform.rotation.eulerAngles.z);
            stream.SendNext(player.IsLookingRight());
            tempV2 = new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.y);
            stream.SendNext(tempV2);
        }
        else {
            // Values must be read in the order they were written above.
            tempV2 = (Vector2) stream.ReceiveNext();
            remoteOrigin = (Vector2) stream.ReceiveNext();

            // The sprite's world position is saved before the root moves, so it can be put back
            // afterwards.
            tempSpritePos = player.sprite.transform.position;

            if (transform.parent != null && remoteOrigin == Vector2.zero) {
                transform.parent = null;
                transform.position = new Vector3(tempV2.x, tempV2.y);
                interpolateSprite = false;
            }
            else if (transform.parent == null && remoteOrigin != Vector2.zero && player != null) {
                // The parent is looked up by the received position, and the world position is
                // rebuilt as offset plus parent with z at 0. Sprite easing is off on parent
                // changes, so the sprite moves with the root.
                transform.parent = player.FindParent(remoteOrigin);
                transform.position = new Vector3(tempV2.x + remoteOrigin.x, tempV2.y + remoteOrigin.y);
                interpolateSprite = false;
            }
            else {
                transform.localPosition = new Vector3(tempV2.x, tempV2.y);
                interpolateSprite = true;
            }

            transform.rotation = Quaternion.Euler(0f, 0f, (float) stream.ReceiveNext());
            player.SetLookingRight((bool) stream.ReceiveNext());

            tempV2 = (Vector2) stream.ReceiveNext();
            myRigidbody.velocity = new Vector3(tempV2.x, tempV2.y);
            lastVelocity = myRigidbody.velocity;
            
            if (interpolateSprite) {
                // Putting the sprite back leaves it offset from its rest point by the root's jump,
                // and Update then eases that offset away.
                player.sprite.transform.position = tempSpritePos;
            }
        }
    }
}
