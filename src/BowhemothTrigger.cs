/*
 * Waits about one second after start, then picks up the shared BowhemothManager instance; until it
 * has one, player entries are ignored. When a Player-tagged collider enters, a parallax point only
 * sets the flag that ParallaxIsReady reports, while a load point asks the manager to load the next
 * part and turns off that player's control.
 */
using UnityEngine;

public class BowhemothTrigger : MonoBehaviour
{
    public bool isCheckpoint = false;
    public bool isLoadPoint = false;
    public bool isDestroyPoint = false;
    public bool isParallaxPoint = false;

    private float startWait = 1f;

    private BowhemothManager manager;

    private bool readyToParallax = false;

    // Update is called once per frame
    void Update()
    {
        if(manager == null && startWait <= 0){
            manager = BowhemothManager.bowhemothManager;
        }else{
            startWait -= Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider other){
        if(manager != null && other.gameObject.tag == "Player"){
            if(isParallaxPoint){
                readyToParallax = true;
            }
            else{
                if(isLoadPoint){
                    manager.LoadNext();
                    other.gameObject.GetComponent<PlayerInput>().disableControl = true;
                }
            }
        }
    }

    public bool ParallaxIsReady(){
        return readyToParallax;
    }
}
