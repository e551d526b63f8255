/*
 * Each frame resets the world rotation to identity, which cancels any rotation from the parent.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class DontRotate : MonoBehaviour
{
    void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
