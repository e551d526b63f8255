using UnityEngine.SceneManagement;
using UnityEngine;

/// <summary>
/// Holds no behaviour; every method body is empty.
/// </summary>
public class CloneToPad : MonoBehaviour
{
    private bool cloned = false;
    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    private void StartAudioClone()
    {

    }
}
