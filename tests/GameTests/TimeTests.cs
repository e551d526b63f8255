using UnityEngine;
using Xunit;

public class TimeTests : GameTest
{
	[Fact]
	public void FreezeFrameSlowsTimeForItsDurationThenRestoresIt()
	{
		Make("Freeze", go => go.GetComponent<FreezeFrame>().duration = 0.2f, typeof(FreezeFrame));
		Engine.Step(2);
		// Two steps in, the freeze holds the time scale at its slowed value.
		Assert.Equal(0.01f, Time.timeScale);
		Engine.Step(12);
		Assert.Equal(1f, Time.timeScale);
		// Null means no active FreezeFrame remains once the freeze ends.
		Assert.Null(Object.FindObjectOfType<FreezeFrame>());
	}
}
