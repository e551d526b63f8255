// The colour palettes. (int) values index GameManager.colourPalettes. standard .. nightmare
// is the run the settings menu steps through with ++/--; space and shuffle come after it
// and are reached by the menu's special cases. shuffle means "no fixed palette".
public enum ColourPalette
{
	standard,
	original,
	waterfall,
	nightmare,
	space,
	shuffle
}
