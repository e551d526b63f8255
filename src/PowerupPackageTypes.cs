// The powerup set chosen in the match settings. allPowerups (0) is the default with no
// special package; the settings menu cycles from it to the last value.
public enum PowerupPackageTypes
{
	allPowerups,
	pureSkill
}
