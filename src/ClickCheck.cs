/*
 * Turns left mouse clicks into menu actions. After a short cooldown, each click is ray-cast from
 * the camera, and the MenuObjectTouchscreen or MenuObject on the hit collider decides what
 * happens. Entries flagged onlyByMaster react only on the Photon master client. Stop and Play
 * toggle a flag that ignores clicks while the component keeps running.
 */
using UnityEngine;

public class ClickCheck : MonoBehaviour {
    private Camera tarCam;
    public static ClickCheck instance;
    /// <summary>
    /// Static, so all code shares one cooldown. Start resets it to 0.2 seconds, so clicks are
    /// ignored right after load; at 60 frames per second that is about twelve frames.
    /// </summary>
    public static float clickCooldown = 0.2f;

    private RaycastHit tempHit;
    private bool stopped;

    // Use this for initialization
    void Start ()
    {
        clickCooldown = 0.2f;
        instance = this; // tmp before EventSystem got involved
        tarCam = gameObject.GetComponent<Camera>();
        if (tarCam == null)
        {
            tarCam = Camera.main;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // While the cooldown is positive, clicks that frame are dropped, not queued.
        if (clickCooldown > 0)
        {
            clickCooldown -= Time.deltaTime;
        }
        else
        {
            if (!CustomInput.blockInputs && !stopped)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    tempHit = new RaycastHit(); 
                    // Only colliders within 15 world units of the camera can be hit.
                    if (Physics.Raycast(tarCam.ScreenPointToRay(Input.mousePosition), out tempHit, 15))
                    {
                        // either an extension of lobby onTouchSelect/activate stuff intended to only become active from MenuObjects
                        MenuObjectTouchscreen tempMenuBtn = tempHit.collider.gameObject.GetComponent<MenuObjectTouchscreen>();
                        if (tempMenuBtn != null)
                        {
                            MenuObject tempMenu = tempMenuBtn.menuObject;
                            // The button fires by itself when its entry needs no prior selection
                            // or is already selected; the return then skips handling the entry.
                            if ((!tempMenu.onTouchSelect) || (tempMenu.selected))
                            {
                                if (!tempMenuBtn.onlyByMaster || PhotonNetwork.isMasterClient)
                                {
                                    tempMenuBtn.Touched();
                                    return;
                                }
                            }
                            // Reached when the button did not fire: either the entry still needs
                            // selecting, or the button is master-only on a non-master client. The
                            // entry is then handled as a plain MenuObject.
                            if (!tempMenu.onlyByMaster || PhotonNetwork.isMasterClient)
                            {
                                HitMenuObject(tempMenu);
                            }
                        }
                        else //or the usual stuff that's nonetheless quite comfortable to use
                        {
                            MenuObject tempMenu = tempHit.collider.gameObject.GetComponent<MenuObject>();
                            if (tempMenu != null)
                            {
                                if (!tempMenu.onlyByMaster || PhotonNetwork.isMasterClient)
                                {
                                    HitMenuObject(tempMenu);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An entry that needs a touch to select gets selected on its first touch. Later touches
    /// activate it when onTouchActivate is set; otherwise, unless it carries MenuObjectSettings,
    /// they move the selection to it and advance it.
    /// </summary>
    private void HitMenuObject(MenuObject tempMenu)
    {
        if ((!tempMenu.onTouchSelect) || (tempMenu.selected))
        {
            if (tempMenu.onTouchActivate)
            {
                tempMenu.ActivateByForce();
            }
            else
            {
                if (!tempMenu.GetComponent<MenuObjectSettings>())
                {
                    if (tempMenu.GetComponent<MenuObjectNetwork>())
                    {
                        tempMenu.ActivateByForce();
                    }
                    // Jumping from the current selection keeps one selected entry; Select(null) is
                    // used only when none is selected.
                    if (MenuObject.GetCurrSelected() != null)
                    {
                        MenuObject.GetCurrSelected().Jump(tempMenu.gameObject);
                    }
                    else
                    {
                        tempMenu.Select(null);
                    }
                    tempMenu.NextByForce();
                }
            }
        }
        else
        {
            // Here the entry needs a touch to select and isn't selected yet, so the touch only
            // moves the selection to it.
            if (!tempMenu.selected)
            {
                if (MenuObject.GetCurrSelected() != null)
                {
                    MenuObject.GetCurrSelected().Jump(tempMenu.gameObject);
                }
                else
                {
                    tempMenu.Select(null);
                }
            }
        }
    }

    public void Stop()
    {
        stopped = true;
    }

    public void Play()
    {
        stopped = false;
    }

    public bool Stopped()
    {
        return stopped;
    }

}
