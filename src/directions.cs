// A direction of menu navigation: which way a move between menu objects goes.
public enum directions
{
	up,
	down,
	left,
	right,
	forward,
	back
}
