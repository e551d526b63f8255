// What a colour master icon does. 0 (nothing) shows the icon panel and 1 hides it
// (ColourMaster.cs:95); the values from 2 up are the functions the colour master places.
// nothing is also "no function selected".
public enum MasterFunctions
{
	nothing = 0,
	paintBrush = 2,
	bomb,
	grayMan,
	lightning,
	blackWhite,
	reverseControls
}
