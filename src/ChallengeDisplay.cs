/*
 * Drives the details panel for the selected challenge: name, world label, description, the three
 * clear-time targets, the personal record, its medals and the total medal count. Each setter
 * writes straight into its assigned text or sprite and can be called on its own.
 * Challenge.SetColor also reads difficultyColors from here to tint its medals.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDisplay : MonoBehaviour {
	public ChallengeMenu challengeMenu;

	public LocalizedText nameText;
	public LocalizedText worldText;
	public LocalizedText descriptionText;

	public TextMesh[] clearTimesText;

	public TextMesh recordText;
	public SpriteRenderer[] recordMedals;
	public TextMesh medalsText;
	public GameObject medalIcon;
	public GameObject medalParticle;

	public Color[] difficultyColors;
	public TextMesh[] coloredText;
	public SpriteRenderer[] medals;
	public GameObject[] fragments;

	void Start(){
	
	}

	void Update(){
	}

	public void SetName(string name){
		nameText.Write(name, false, Language.none);
	}

	public Transform grid;
	
	public void SetWorld(int worldOffset){
		// Only runs outside space mode. Offsets -1 to 3 each choose a label and palette colour,
		// and any other value leaves the previous text in place.
		if (!challengeMenu.isSpace)
		{
			if (worldOffset == -1)
			{
				worldText.Write("satura", false, Language.none);
				worldText.GetComponent<TextMesh>().color = Color.white;
			}
			else if (worldOffset == 0)
			{
				worldText.Write("forgotten forest", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[1].colours[0];
			}
			else if (worldOffset == 1)
			{
				worldText.Write("lost luau", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[2].colours[3];
			}
			else if (worldOffset == 2)
			{
				worldText.Write("breakout", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[3].colours[2];
			}
			else if (worldOffset == 3)
			{
				worldText.Write("monster manor", false, Language.none);
				worldText.GetComponent<TextMesh>().color = GameManager.instance.colourPalettes[4].colours[1];
			}
		}
	}

	public void SetDescription(string description){
		descriptionText.Write(description, false, Language.none);
	}

	public void SetClearTimes(float[] clearTimes){
		for(int i = 0; i < 3; i ++){
			// Formats as m:ss using whole seconds, e.g. 125.7 becomes "2:05". All three clearTimes
			// and clearTimesText entries must exist.
			string s = Mathf.FloorToInt(clearTimes[i] % 60).ToString();
			if(s.Length == 1){
				s = ("0" + s);
			}
			clearTimesText[i].text = (Mathf.FloorToInt(clearTimes[i] / 60)).ToString() + ":" + s;
		}
	}

	public void SetRecord(float record){
		// -1 marks no record and shows dashes; other values use the same m:ss format, e.g. 59.9
		// becomes "0:59".
		if(record == -1){
			recordText.text = "---";
			return;
		}
		string s = Mathf.FloorToInt(record % 60).ToString();
		if(s.Length == 1){
			s = "0" + s;
		}
		recordText.text = (Mathf.FloorToInt(record / 60)).ToString() + ":" + s;
	}

	public void SetRecordMedals(int rating, bool newMedals = false){
		// Rating -1 hides all three medals, and each step up reveals one more.
		recordMedals[0].enabled = rating >= 0;
		recordMedals[1].enabled = rating >= 1;
		recordMedals[2].enabled = rating >= 2;
		if(newMedals){
			// The effect appears on the highest medal earned, clamped to a valid slot.
			Instantiate(medalParticle, recordMedals[Mathf.Clamp(rating, 0, 2)].transform.position - Vector3.forward - Vector3.up * 0.2f, Quaternion.identity);
		}
	}

	public void SetMedals(int medals, bool newMedals = false){
		medalsText.text = medals.ToString();
		if(newMedals){
			Instantiate(medalParticle, medalIcon.transform.position - Vector3.forward - Vector3.up * 0.2f, Quaternion.identity);
		}
	}

	/// <summary>
	/// Text takes the difficulty colour while the medal sprites are reset to black.
	/// </summary>
	public void SetDifficultyColor(int difficulty){
		foreach(TextMesh tm in coloredText){
			tm.color = difficultyColors[difficulty];
		}
		foreach(SpriteRenderer sr in medals){
			sr.color = Color.black;
		}
	}
}
