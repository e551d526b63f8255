// The state of a rebinding entry in the controls menu.
public enum SetControlsStates
{
	unselected,
	selected,
	active
}
