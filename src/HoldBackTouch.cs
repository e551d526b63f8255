/*
 * Handles a back control. Hovering shows a highlight sprite. Pressing and releasing set start and
 * end flags, on NetworkManager when one exists and otherwise on the CostumesManager taken from
 * GameManager at Start. This component only ever sets those flags to true.
 */
using UnityEngine;

public class HoldBackTouch : MonoBehaviour
{
    private CostumesManager costumesManager;
    public CharacterSelect characterSelect;
    public SpriteRenderer selectedSprite;

    private bool touchingNow;
    private bool touchingBefore;

    // Use this for initialization
    void Start () {
        costumesManager = GameManager.instance.GetComponent<CostumesManager>();
    }
    
    // Update is called once per frame
    void Update () {
    }

    void OnMouseOver()
    {
        if (selectedSprite)
        {
            selectedSprite.enabled = true;
        }
    }

    void OnMouseExit()
    {
        if (selectedSprite)
        {
            selectedSprite.enabled = false;
        }
    }

    void OnMouseDown()
    {
        // The network manager takes priority, so when one exists the costumes manager never
        // receives the flag.
        if (NetworkManager.instance)
        {
            NetworkManager.instance.touchBackStart = true;
        }
        else if (costumesManager)
        {
            costumesManager.touchBackStart = true;
        }
    }

    void OnMouseUp()
    {
        if (NetworkManager.instance)
        {
            NetworkManager.instance.touchBackEnd = true;
        }
        else if (costumesManager)
        {
            costumesManager.touchBackEnd = true;
        }
    }

}
