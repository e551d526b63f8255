// A character select slot's state, in the order a player goes through them: not joined,
// controller picked, character, colour, costume, ready. Sent as an int by RPC.
public enum CharacterSelectStates
{
	inactive,
	controller,
	characterSelect,
	colourSelect,
	costumeSelect,
	ready
}
