// The "fun" setting. enabled (0) is the default and the wrap point of the cycle; it is kept
// as an int in the save file.
public enum FunTypes
{
	enabled,
	kawaii,
	maximum
}
