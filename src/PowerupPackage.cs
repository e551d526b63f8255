/*
 * Serializable data: a package type, its powerup list and a super-speed flag.
 */
using UnityEngine;

[System.Serializable]
public class PowerupPackage {
    public bool superSpeedIfAlone = false;
    public PowerupPackageTypes type;
    public PowerupTypes[] powerups;
}
