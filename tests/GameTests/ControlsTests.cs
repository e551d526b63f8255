/*
 * Drives keyboard and joystick input through the test engine: keys are held or pressed, frames are
 * stepped, and the results are read back from InputParser, CustomInput and the controls menu
 * components. The first test reads per-player input and the pause gate. The second rebinds Jump,
 * then loads the menu scene, resets and boots again. The bindings written on that load are
 * expected to come back after Boot, even though the live table is changed in between. The last
 * test only needs CustomInput and a bare LocalizedText, so it never boots.
 */
using UnityEngine;
using Xunit;

public class ControlsTests : GameTest
{
	/// <summary>
	/// Presses once and runs 20 frames, so each tapped key lands in its own frame and whatever it
	/// starts has time to run before the next check or the next key.
	/// </summary>
	static void Tap(KeyCode key)
	{
		Engine.Press(key);
		Engine.Step(20);
	}

	[Fact]
	public void EachPlayerReadsItsKeysOrButtonsThroughInputParser()
	{
		Boot();
		// Player 0: Z on the keyboard; player 1: button 0 of joystick 1 (code 350), not a keyboard read.
		Engine.Hold(KeyCode.Z);
		Engine.Hold((KeyCode)350);
		Engine.Step();
		Assert.True(InputParser.GetJumpDown(0));
		Assert.True(InputParser.GetJump(1, false));
		Assert.False(CustomInput.lastWasKeyboard);
		Assert.False(InputParser.GetJump(2, false));
		Assert.Equal(0f, InputParser.GetHorizontal(0));
		Engine.Hold(KeyCode.RightArrow);
		Engine.Step();
		Assert.Equal(1f, InputParser.GetHorizontal(false));
		Assert.Equal(0f, InputParser.GetHorizontal(0, false, true));

		// The pause gate, and GetPause: Return is 99, a Start button names its player.
		InputParser.pause = true;
		// With pause set, GetHorizontal(false) reads 0 while GetHorizontal(true) still sees the
		// held arrow, so the flag lets a caller read through the pause gate.
		Assert.Equal(0f, InputParser.GetHorizontal(false));
		Assert.Equal(1f, InputParser.GetHorizontal(true));
		InputParser.pause = false;
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.Equal(99, InputParser.GetPause());
		Assert.True(InputParser.GetMenuNextDown(false));
		// By the layout behind code 350 (330 plus 20 for joystick 1, button 0), this is 330 + 60 +
		// 7 = 397: button 7 of joystick 3, and GetPause reports player 3.
		Engine.Press((KeyCode)(330 + 20 * 3 + 7));
		Engine.Step();
		Assert.Equal(3, InputParser.GetPause());
		Engine.Press(KeyCode.Escape);
		Engine.Step();
		// Escape gives 0 rather than Return's 99, and it also counts as menu back.
		Assert.Equal(0, InputParser.GetPause());
		Assert.True(InputParser.GetMenuBackDown(false));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RebindingAKeyUnbindsTheClashIsSavedAndResets()
	{
		Boot();
		Camera.main.gameObject.AddComponent<ClickCheck>();
		Make("BoxEsc", null, typeof(SpriteRenderer));
		Make("IconEsc", null, typeof(SpriteRenderer));
		// Player 0 with controlsType false is the binding set whose Jump shows Z below.
		MenuObjectSettings.controlsPlayer = 0;
		MenuObjectSettings.controlsType = false;
		MenuObjectControls jump = Make("Jump", go => {
			MenuObjectControls c = go.GetComponent<MenuObjectControls>();
			c.setControl = ControlTypes.Jump;
			c.selected = true;
			c.activateWithMenuNext = true;
			c.nameObject = go.GetComponent<LocalizedText>();
			c.unbindText = new GameObject("Unbind").AddComponent<TextMesh>();
			c.unbindSprite = new GameObject("UnbindSprite").AddComponent<SpriteRenderer>();
		}, typeof(TextMesh), typeof(LocalizedText), typeof(MenuObjectControls)).GetComponent<MenuObjectControls>();
		SpriteRenderer tint = Make("Tint", go => {
			go.GetComponent<ControlsVisibility>().menuObjectControls = jump;
			go.GetComponent<ControlsVisibility>().activeColour = Color.red;
		}, typeof(SpriteRenderer), typeof(ControlsVisibility)).GetComponent<SpriteRenderer>();
		Engine.Step(10);
		Assert.Equal("Z", jump.GetComponent<TextMesh>().text);

		// Escape cancels a wait; then X is taken from Attack (its name shown) and set for Jump.
		Tap(KeyCode.Return);
		Assert.Equal(SetControlsStates.active, jump.GetState());
		Assert.Equal(Color.red, tint.color);
		Tap(KeyCode.Escape);
		Assert.Equal(SetControlsStates.selected, jump.GetState());
		Engine.Step(60);
		Tap(KeyCode.Return);
		Tap(KeyCode.X);
		Assert.Equal("X", jump.GetComponent<TextMesh>().text);
		Assert.Equal("Attack", jump.unbindText.text);
		Assert.True(jump.unbindSprite.enabled);
		// X was taken from Attack for Jump, so Attack is left unbound and prints as a dash.
		Assert.Equal("-", CustomInput.ToString(0, (int)ControlTypes.Attack));
		Assert.False(CustomInput.blockInputs);

		// Saved when the menu scene loads; back after a restart.
		Engine.LoadNow(2);
		Engine.Step(5);
		Engine.Reset();
		CustomInput.Set(0, CustomInput.InputIndex.Jump, (int)KeyCode.Z);
		Boot();
		Assert.Equal("X", CustomInput.ToString(0, (int)ControlTypes.Jump));
		Assert.Equal("-", CustomInput.ToString(0, (int)ControlTypes.Attack));

		// Reset to default restores the player's bindings.
		Make("Reset", go => { go.GetComponent<MenuObject>().selected = true; go.GetComponent<MenuObject>().resetDefaultControls = true;
			go.GetComponent<MenuObject>().activateWithMenuNext = true; },
			typeof(MenuObject));
		Engine.Step(5);
		Tap(KeyCode.Return);
		// Resetting to default brings back both the original keys, Z for Jump and X for Attack,
		// undoing the unbind as well.
		Assert.Equal("Z", CustomInput.ToString(0, (int)ControlTypes.Jump));
		Assert.Equal("X", CustomInput.ToString(0, (int)ControlTypes.Attack));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ParenthesisKeysAreShownAsTheirSymbols()
	{
		// Without Boot, Set writes straight into the binding table that ToString reads.
		CustomInput.Set(0, CustomInput.InputIndex.Attack, (int)KeyCode.LeftParen);
		CustomInput.Set(0, CustomInput.InputIndex.Jump, (int)KeyCode.RightParen);
		LocalizedText label = new GameObject("Key").AddComponent<LocalizedText>();
		Assert.Equal("(", label.TranslateKeyName(CustomInput.ToString(0, (int)ControlTypes.Attack)));
		Assert.Equal(")", label.TranslateKeyName(CustomInput.ToString(0, (int)ControlTypes.Jump)));
	}
}
