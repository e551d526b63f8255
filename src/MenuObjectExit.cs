/*
 * Quits the application when this menu entry is activated.
 */
using UnityEngine;

public class MenuObjectExit : MenuObject
{
    protected override void Activate()
    {
        Application.Quit();
    }
}
