/*
 * Tests opting in to Epic Online Services, both from an options menu item and at boot. EpicStandIn
 * is configured before each run: it can require an account link or account creation, or refuse
 * sign-in with a given Result. It is then read back for connection state and sent stats. The tests
 * check the saved epicEnabled preference, which menu windows end up showing, and that input is
 * left neither paused nor blocked.
 */
using Epic.OnlineServices;
using UnityEngine;
using Xunit;

public class EpicTests : GameTest
{
	// The options item that opts in, with its "connecting" and "result" windows.
	static MenuObject[] EpicMenuItem()
	{
		// Both windows start inactive so the tests can see the login item switch them on and off.
		MenuObject connecting = Make("Connecting", null, typeof(SpriteRenderer), typeof(MenuObject)).GetComponent<MenuObject>();
		connecting.gameObject.SetActive(false);
		MenuObject complete = Make("Complete", null, typeof(SpriteRenderer), typeof(TextMesh), typeof(MenuDynamicText), typeof(MenuObject)).GetComponent<MenuObject>();
		complete.gameObject.SetActive(false);
		GameObject next = Make("Next", null, typeof(SpriteRenderer), typeof(MenuObject));
		MenuObject item = Make("EpicLogin", go => {
			MenuObject m = go.GetComponent<MenuObject>();
			m.selected = true;
			m.next = next;
			m.enableEpicLogin = true;
			m.epicLoginInProgress = connecting;
			m.epicLoginComplete = complete;
		}, typeof(SpriteRenderer), typeof(MenuObject)).GetComponent<MenuObject>();
		// The order (item, connecting, complete) is what menu[1] and menu[2] index in the tests.
		return new[] { item, connecting, complete };
	}

	[Fact]
	public void OptInFromTheMenuSignsInAndShowsTheResultWindow()
	{
		Boot();
		MenuObject[] menu = EpicMenuItem();
		Engine.Step(5);
		Engine.Press(KeyCode.Return);
		Engine.Step(2);
		// Two frames after Return the preference is already written and the connecting window is
		// up, well before sign-in finishes over the next 100 frames.
		Assert.Equal(1, PlayerPrefs.GetInt("epicEnabled"));
		Assert.True(menu[1].gameObject.activeSelf);

		Engine.Step(100);
		Assert.True(EpicStandIn.Connected);
		Assert.True(EOSManager.AllInterfacesReady());
		Assert.True(menu[2].gameObject.activeSelf);
		Assert.False(menu[1].gameObject.activeSelf);
		Assert.False(InputParser.pause);
	}

	/// <summary>
	/// Runs with and without a first-time account link, so the refusal is checked on both sign-in
	/// paths.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RefusedSignInShowsTheFailureAndLeavesMenusUsable(bool firstTimeLink)
	{
		Boot();
		EpicStandIn.RequireAccountLink(firstTimeLink);
		EpicStandIn.FailSignIn(Result.InvalidCredentials);
		MenuObject[] menu = EpicMenuItem();
		Engine.Step(5);
		Engine.Press(KeyCode.Return);
		Engine.Step(100);

		Assert.False(EOSManager.epicEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("epicEnabled"));
		Assert.Equal("Login Failed: InvalidCredentials", menu[2].GetComponent<TextMesh>().text);
		Assert.False(menu[1].gameObject.activeSelf);
		Assert.False(InputParser.pause);
	}

	[Fact]
	public void BootWithEpicEnabledWaitsForSignInThenLeavesTheSplash()
	{
		// Enabled before the boot scene is set up, so the boot itself must wait for sign-in and
		// account creation before the splash goes.
		PlayerPrefs.SetInt("epicEnabled", 1);
		EpicStandIn.RequireAccountCreation(true);
		BootScene.Setup();
		Engine.Step(150);

		Assert.True(EpicStandIn.Connected);
		Assert.Null(GameObject.Find("Splash"));
		Assert.False(CustomInput.blockInputs);

		EOSAchievementManager.SendStat("numJump", 3);
		Engine.Step(40);
		Assert.Equal(3, EpicStandIn.Stats["numJump"]);

		// Clearing epicEnabled at run time is enough to stop further stats: numJump keeps 3 rather
		// than taking 5.
		EOSManager.epicEnabled = false;
		EOSAchievementManager.SendStat("numJump", 5);
		Engine.Step(40);
		Assert.Equal(3, EpicStandIn.Stats["numJump"]);
	}
}
