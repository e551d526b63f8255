/*
 * Unity component whose Start and Update are empty, so attaching it does nothing.
 */
using UnityEngine;

public class KeyNames : MonoBehaviour {

	void Start () {
	}

    void Update () {
	
	}
}
