// Game modes by GameManager.gameMode number: 0 adventure, 1 run, 2 king of the hill,
// 3 arena, 4 the colour master mode (a team runs against the colour master), 5 the
// Bowhemoth. Only the one src names is declared.
public enum gameModes
{
	RunTeam = 4
}
