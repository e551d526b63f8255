/*
 * Attaches this object to the player whose playerNum matches its own, then hides that player's
 * sprite every frame from then on.
 */
using UnityEngine;

public class Abowmination : MonoBehaviour {

    public int playerNum;
    MovementController myPlayer;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(myPlayer == null)
        {
            MovementController[] allMC = GameObject.FindObjectsOfType<MovementController>();
            foreach (MovementController m in allMC)
            {
                // If several controllers share the number, the last one found wins; the search
                // repeats each frame until a match exists.
                if (m.playerNum == playerNum)
                {
                    myPlayer = m;
                }
            }

            if (myPlayer)
            {
                transform.position = myPlayer.gameObject.transform.position + new Vector3(0, 0, -7);
                transform.parent = (myPlayer.gameObject.transform);
            }
        } else {
            myPlayer.sprite.enabled = false;
        }
	}
}
