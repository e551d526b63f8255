// A powerup a player can get. nothing (0) is "none / roll one": it is the filler that the
// inspector powerup lists default to, and the roll loops skip it. (int) values index
// PowerupsController.powerupTextures and travel in the GetAPowerup RPC; the rest follow
// the order of the debug menu list (DebugMode.cs:184).
public enum PowerupTypes
{
	nothing,
	speedBoost,
	superPunch,
	lightning,
	timeSlow,
	placeSwap,
	grayScale,
	mimicry,
	shakeControls,
	cameraInverse
}
