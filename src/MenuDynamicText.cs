/*
 * Replaces the text of a TextMesh, looking one up on this object if none was assigned.
 */
using UnityEngine;

public class MenuDynamicText : MonoBehaviour
{
    public TextMesh menuText;

    public void SetText(string set)
    {
        if (menuText == null)
        {
            menuText = GetComponent<TextMesh>();
        }
        menuText.text = set;
    }
}
