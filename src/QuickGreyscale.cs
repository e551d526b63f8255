using UnityEngine;

// The grayscale camera effect of the grayScale powerup. PowerupsController turns it on and off
// through enabled; while enabled the camera is drawn in grey (nothing is drawn here, so the
// enabled flag is the whole effect).
public class QuickGreyscale : MonoBehaviour
{
}
