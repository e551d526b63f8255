using UnityEngine;

public class ChallengeList : MonoBehaviour
{

	public GameObject[] challengeObjects;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Returns false in every case; the result carries no success information.
	/// </summary>
	public bool ToggleChallenge (int challengeNum, bool enable = true)
	{
		if (challengeNum < challengeObjects.Length && challengeObjects [challengeNum] != null)
		{
			challengeObjects [challengeNum].SetActive (enable);
		}
		return false;
	}
}
