// How a TimeMovement moves between its points.
public enum MovementFunction
{
	linear,
	circular,
	sin,
	cos
}
