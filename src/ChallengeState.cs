// The states of ChallengeManager (see its comment): 0 waiting for the target scene,
// 1 entering it, 2 trying the challenge (the timer runs), 3 done. Running is the state in
// which the game may be paused, and StartingGrid makes the challenge active at the
// countdown, so both are 2; Resetting is the scene being entered again.
public static class ChallengeState
{
	public const int Resetting = 1;
	public const int Active = 2;
	public const int Running = 2;
}
