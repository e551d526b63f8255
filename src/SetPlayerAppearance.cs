/*
 * Applies a costume and palette colour from the scene's CostumesManager to the MovementController
 * on the same object, and can then cycle through a range of costumes on a timer. counter drives
 * the steps: after 0.1 seconds the costume is set, adding 10 moves on to setting the colour on a
 * later frame, and then the component either removes itself or starts scrolling.
 */
using UnityEngine;

public class SetPlayerAppearance : MonoBehaviour {
	public int colorNum;
	public Vector2 scrollList = Vector2.zero;	//Important that this minimum value is 0
	public int costumeNum = 0;

	private float counter = 0;
	private bool scrolling = false;

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
		if (!scrolling) {
			counter += Time.deltaTime;
			// The upper bound keeps this branch from running again once 10 has been added.
			if (counter > 0.1f && counter < 9.0f) {
				GameObject gameManager = GameObject.Find("_GameManager");	//This is laggy (no pun intended)
				CostumesManager costumesManager = gameManager.GetComponent<CostumesManager>();
				MovementController zeroPlayer = GetComponent<MovementController>();
				int playerNumFix = zeroPlayer.playerNum;	//Annoying PlayerNum reset thing
				costumesManager.SetAppearance(playerNumFix, costumesManager.costumes[costumeNum].code, costumesManager.costumes[costumeNum].femaleSkeleton);
				zeroPlayer.SetGender(costumesManager.costumes[costumeNum].femaleSkeleton);
				counter += 10;
			} else if (counter > 10) {
				GameObject gameManager = GameObject.Find("_GameManager");	//This is laggy (no pun intended)
				CostumesManager costumesManager = gameManager.GetComponent<CostumesManager>();
				
				GetComponent<MovementController>().setColor(costumesManager.costumes[costumeNum].palette[colorNum]);
				// With no range to scroll the job is done and the component removes itself.
				if (scrollList == Vector2.zero) {
					Destroy(this);
				} else {
					scrolling = true;
					// Starting at 0 makes the first scroll step run on the next frame.
					counter = 0;
				}
			}
		} else {
			if (counter <= 0) {
				costumeNum++;
				// Wraps past the range end; for range (2, 4), costume 4 steps to 5 and goes back
				// to 2.
				if (costumeNum > scrollList.y) {
					costumeNum = Mathf.FloorToInt(scrollList.x);
				}
				// Each costume is shown for 0.75 seconds before the next one.
				counter = 0.75f;
				GameObject gameManager = GameObject.Find("_GameManager");	//This is laggy (no pun intended)
				CostumesManager costumesManager = gameManager.GetComponent<CostumesManager>();
				MovementController zeroPlayer = GetComponent<MovementController>();
				int playerNumFix = zeroPlayer.playerNum;	//Annoying PlayerNum reset thing
				costumesManager.SetAppearance(playerNumFix, costumesManager.costumes[costumeNum].code, costumesManager.costumes[costumeNum].femaleSkeleton);
				zeroPlayer.SetGender(costumesManager.costumes[costumeNum].femaleSkeleton);
				zeroPlayer.setColor(costumesManager.costumes[costumeNum].palette[colorNum]);
			} else {
				counter -= Time.deltaTime;
			}
		}
	}
}
