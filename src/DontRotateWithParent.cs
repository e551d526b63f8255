/*
 * Keeps the object's world size fixed while its parent rescales: each frame it divides out the
 * parent's scale change since Start on x and y. It removes this component once the object has no
 * parent.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class DontRotateWithParent : MonoBehaviour
{
    Vector3 initialScale;
    Vector3 parentInitialScale;

    void Start()
    {
        parentInitialScale = transform.parent.localScale;
        initialScale = transform.localScale;
    }

	void Update ()
    {
        if(transform.parent == null)
        {
            Destroy(this);
            return;
        }
        float parentScaleX = 0f;
        float parentScaleY = 0f;
        // For example, a parent that started at x 2 and is now at 4 gives a factor of 0.5, which
        // halves the local x; z keeps its start value.
        parentScaleX = parentInitialScale.x/transform.parent.localScale.x;
        parentScaleY = parentInitialScale.y/transform.parent.localScale.y;
        transform.localScale = new Vector3(initialScale.x * parentScaleX, initialScale.y * parentScaleY, initialScale.z);
	}
}
