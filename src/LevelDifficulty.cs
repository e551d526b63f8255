// Level difficulty chosen in the match settings. fullRandom (0) is the default and the
// wrap point of the settings menu cycle.
public enum LevelDifficulty
{
	fullRandom,
	easy,
	medium,
	hard
}
