using UnityEngine;

public class TimeOverride : MonoBehaviour {
	/// <summary>
	/// Applies timeModifier as the time scale each frame once the starting countdown is over.
	/// </summary>
	StartingGrid startingGrid;
	public float timeModifier=1f;
	public bool blocked;
	// Use this for initialization
	void Start () {
		startingGrid=FindObjectOfType<StartingGrid>();
	}
	
	// Update is called once per frame
	void Update () {
		if(startingGrid)
    {
      // Without a StartingGrid in the scene the time scale is never changed.
      if(startingGrid.CountdownOver()){
			if(!blocked)
			{
				Time.timeScale=timeModifier;
			}
		}
    }
	}
}
