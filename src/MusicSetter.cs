/*
 * On scene start, plays the set song through MusicManager, or stops music if none is named.
 */
using UnityEngine;

public class MusicSetter : MonoBehaviour
{
	public string newSong = "";
	public bool playNow = true;

	public float crossFade = 0;

	public bool matchTime = false;

	void Start()
	{
		if (newSong == "")
		{
			MusicManager.Stop ();
			return;
		}

		MusicManager.Play (newSong, playNow, crossFade, matchTime);
	}
}
