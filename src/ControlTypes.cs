// The control a MenuObjectControls rebinds. Mirrors CustomInput.InputIndex value for value,
// since it is cast to it.
public enum ControlTypes
{
	Up,
	Down,
	Left,
	Right,
	Jump,
	Attack,
	Taunt,
	Start
}
