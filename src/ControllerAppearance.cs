/*
 * Shows which controller and channel a player uses, picking sprites by index. Both renderers stay
 * hidden from Start until Initialize runs. It takes visibility from CharacterSelectVisibility when
 * the channel has one. The channel stays blank for controller 0, and both sprites stay unchanged
 * apart from that blank channel when either index is -1.
 */
using UnityEngine;


public class ControllerAppearance : MonoBehaviour
{
    // Send the sprites manually
    public SpriteRenderer channel;
    public SpriteRenderer controller;

    public Sprite[] channelSprites; // a, b, c, d, w/o
    public Sprite[] controllerSprites; // ai, b, c, d

    public void Start()
    {
        channel.enabled = false;
        controller.enabled = false;
    }

    public void Initialize(int controllerNum, int channelNum)
    {
        channel.sprite = null;
        if (channel.GetComponent<CharacterSelectVisibility>())
        {
            channel.enabled = channel.GetComponent<CharacterSelectVisibility>().IsToBeShown();
            controller.enabled = controller.GetComponent<CharacterSelectVisibility>().IsToBeShown();
        }
        else
        {
            channel.enabled = true;
            controller.enabled = true;
        }
        if (controllerNum == -1 || channelNum == -1)
        {
            return;
        }
        controller.sprite = controllerSprites[controllerNum];
        if (controllerNum != 0)
        {
            channel.sprite = channelSprites[channelNum];
        }
    }
}
