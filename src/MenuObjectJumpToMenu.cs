using UnityEngine;

public class MenuObjectJumpToMenu : MenuObject {
	public GameObject selectedFirst; //a jump back to the menu, likely for once a tutorial is done
	public Vector3 jumpPosition;
	
	protected override void Activate(){
		// Deselects this item and selects selectedFirst with no caller.
		selected = false;
		selectedFirst.GetComponent <MenuObject>().Select(null); 
	}



}
