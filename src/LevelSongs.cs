// The songs the match settings can pick. Each name is the clip under Resources/Music and
// the "MUS_" unlock key (StatTracker); MainMenuLoop (0) is the wrap point of the cycle.
public enum LevelSongs
{
	MainMenuLoop,
	MainLoop,
	MainChill,
	ForestGroove,
	ForestParty,
	ForestChill,
	IslandGroove,
	IslandParty,
	IslandChill,
	PrisonGroove,
	PrisonParty,
	PrisonChill,
	NightmareGroove,
	NightmareParty,
	NightmareChill,
	SaturaTheme,
	TheBowhemoth,
	WinterLoop,
	RunbowRaveIntro,
	AnimeIntro,
	SpaceGrooveIntro,
	SpacePartyIntro,
	SpaceBoss
}
