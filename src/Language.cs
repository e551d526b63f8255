// The text languages. none (0) means "use the current language"; the settings menu cycles
// from English to the last value, which must be Japanese. Kept as an int in the save file.
public enum Language
{
	none,
	English,
	French,
	Italian,
	German,
	Spanish,
	Japanese
}
