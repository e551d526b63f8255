using UnityEngine;

public class MenuObjectPassword : MenuObject {

	public int slotNumber;		//which password number this holds

	private int passwordNumber;	//the current password number this object is displaying
	private TextMesh myText;	//the current password 

	protected override void AtStart () {
		myText = GetComponent<TextMesh> ();
		myText.text = "0";
	}

	protected override void Up(){
		// Each slot holds a single digit that wraps between 9 and 0.
		passwordNumber = (passwordNumber == 9 ? 0 : passwordNumber+1);
		// Up or Down can come before AtStart, so the TextMesh is fetched on demand.
		if (myText == null){
			myText = GetComponent<TextMesh> ();
		}
		myText.text = passwordNumber.ToString ();
	}

	protected override void Down(){
		passwordNumber = (passwordNumber == 0 ? 9 : passwordNumber-1);
		if (myText == null){
			myText = GetComponent<TextMesh> ();
		}
		myText.text = passwordNumber.ToString ();
	}

	public int GetNumber(){
		return passwordNumber;
	}
}
