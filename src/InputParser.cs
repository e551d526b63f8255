/*
 * Turns per-player button states from CustomInput into game actions: movement axes, jump, punch,
 * taunt and menu confirm and back. It also combines those actions across all player slots. The
 * per-player methods read CustomInput. The parameterless overloads loop over player indices 0 to
 * ControllerCount() - 1 and merge the results: booleans are ORed, and axes are summed and clamped.
 * While the shared pause flag is set, those overloads return a neutral value unless overridePause
 * is true. The aggregate menu methods also accept the keyboard Return and Escape keys. Touch input
 * is read from the mouse through a camera object found by name, and GetPause reports which player
 * asked to pause.
 */
using System;
using UnityEngine;
#nullable disable
public static class InputParser
{
  /// <summary>
  /// Shared pause flag. While it is true, the aggregate action and axis overloads return 0 or false
  /// and GetPause returns -1, unless the caller passes overridePause. The per-player overloads do
  /// not read it.
  /// </summary>
  public static bool pause;

  /// <summary>
  /// Always reports player 0. LevelManager also maps a -1 result to player 0, so either way the
  /// gamepad player is slot 0.
  /// </summary>
  public static int GetGamePad() => 0;

  public static int GetPlayerType(int player) => -1;

  public static int GetPlayerChannel(int player) => -1;

  public static void ClearPlayer(int player)
  {
  }

  public static void ClearPlayers()
  {
  }

  public static bool CheckPlayer(int playerNum) => true;

  public static bool Join(bool forceFill = false) => false;

  /// <summary>
  /// Fixed at 9, so every aggregate loop in this class polls player indices 0 through 8.
  /// </summary>
  public static int ControllerCount() => 9;

  private static bool AddPlayer(int newType, uint newChannel) => false;

  private static bool CheckOpen(int newType, uint newChannel) => false;

  public static float GetHorizontal(int player, bool overridePause = false, bool noKeyboard = false)
  {
    // Right minus Left gives -1, 0 or 1, and holding both cancels to 0. noKeyboard is passed
    // through to CustomInput.
    return InputParser.BoolToInt(CustomInput.Get(player, CustomInput.InputIndex.Right, false, noKeyboard)) - InputParser.BoolToInt(CustomInput.Get(player, CustomInput.InputIndex.Left, false, noKeyboard));
  }

  public static float GetVertical(int player, bool overridePause = false, bool noKeyboard = false)
  {
    // Up minus Down, so up is positive and the result is -1, 0 or 1.
    return InputParser.BoolToInt(CustomInput.Get(player, CustomInput.InputIndex.Up, false, noKeyboard)) - InputParser.BoolToInt(CustomInput.Get(player, CustomInput.InputIndex.Down, false, noKeyboard));
  }

  public static bool GetJump(int player, bool overridePause = false)
  {
    // Reports the held state. The Down and Up variants below use GetDown and GetUp for the press
    // and release.
    return CustomInput.Get(player, CustomInput.InputIndex.Jump);
  }

  public static bool GetJumpDown(int player, bool overridePause = false)
  {
    return CustomInput.GetDown(player, CustomInput.InputIndex.Jump);
  }

  public static bool GetJumpUp(int player, bool overridePause = false)
  {
    return CustomInput.GetUp(player, CustomInput.InputIndex.Jump);
  }

  public static bool GetPunch(int player, bool overridePause = false)
  {
    // Punch reads the Attack binding.
    return CustomInput.Get(player, CustomInput.InputIndex.Attack);
  }

  public static bool GetPunchDown(int player, bool overridePause = false)
  {
    return CustomInput.GetDown(player, CustomInput.InputIndex.Attack);
  }

  public static bool GetPunchUp(int player, bool overridePause = false)
  {
    return CustomInput.GetUp(player, CustomInput.InputIndex.Attack);
  }

  public static bool GetTaunt(int player, bool overridePause = false)
  {
    // Taunt reads its own binding here, and the same binding acts as menu back below.
    return CustomInput.Get(player, CustomInput.InputIndex.Taunt);
  }

  public static bool GetTauntDown(int player, bool overridePause = false)
  {
    return CustomInput.GetDown(player, CustomInput.InputIndex.Taunt);
  }

  public static bool GetTauntUp(int player, bool overridePause = false)
  {
    return CustomInput.GetUp(player, CustomInput.InputIndex.Taunt);
  }

  public static bool GetMenuNext(int player, bool overridePause = false)
  {
    // Confirm accepts either the Jump or the Start binding, so either button advances a menu.
    return CustomInput.Get(player, CustomInput.InputIndex.Jump, true) || CustomInput.Get(player, CustomInput.InputIndex.Start, true);
  }

  public static bool GetMenuNextDown(int player, bool overridePause = false)
  {
    return CustomInput.GetDown(player, CustomInput.InputIndex.Jump, true) || CustomInput.GetDown(player, CustomInput.InputIndex.Start, true);
  }

  public static bool GetMenuNextUp(int player, bool overridePause = false)
  {
    return CustomInput.GetUp(player, CustomInput.InputIndex.Jump, true) || CustomInput.GetUp(player, CustomInput.InputIndex.Start, true);
  }

  public static bool GetMenuBack(int player, bool overridePause = false)
  {
    // In menus the Taunt binding serves as back.
    return CustomInput.Get(player, CustomInput.InputIndex.Taunt, true);
  }

  public static bool GetMenuBackDown(int player, bool overridePause = false)
  {
    return CustomInput.GetDown(player, CustomInput.InputIndex.Taunt, true);
  }

  public static bool GetMenuBackUp(int player, bool overridePause = false)
  {
    return CustomInput.GetUp(player, CustomInput.InputIndex.Taunt, true);
  }

  public static bool GetAny(int player, bool overridePause = false)
  {
    // True if this player holds any menu confirm or back binding.
    return InputParser.GetMenuNext(player) || InputParser.GetMenuBack(player);
  }

  public static bool GetAnyDown(int player, bool overridePause = false)
  {
    return InputParser.GetMenuNextDown(player) || InputParser.GetMenuBackDown(player);
  }

  public static bool GetAnyUp(int player, bool overridePause = false)
  {
    return InputParser.GetMenuNextUp(player) || InputParser.GetMenuBackUp(player);
  }

  public static float GetHorizontal(bool overridePause = false)
  {
    // When paused and not overridden, reports no movement without polling any player.
    if (InputParser.pause && !overridePause)
      return 0.0f;
    float horizontal = 0.0f;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      horizontal += InputParser.GetHorizontal(player, overridePause);
    // Per-player values are summed before clamping. Two players pressing right give 2, clamped to
    // 1; one right and one left cancel to 0.
    return Mathf.Clamp(horizontal, -1f, 1f);
  }

  public static float GetVertical(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return 0.0f;
    float vertical = 0.0f;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      vertical += InputParser.GetVertical(player, overridePause);
    return Mathf.Clamp(vertical, -1f, 1f);
  }

  public static bool GetJump(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool jump = false;
    // Once jump is true, the short-circuiting || stops calling GetJump for the remaining players.
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      jump = jump || InputParser.GetJump(player, overridePause);
    return jump;
  }

  public static bool GetJumpDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool jumpDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      jumpDown = jumpDown || InputParser.GetJumpDown(player, overridePause);
    return jumpDown;
  }

  public static bool GetJumpUp(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool jumpUp = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      jumpUp = jumpUp || InputParser.GetJumpUp(player, overridePause);
    return jumpUp;
  }

  public static bool GetPunch(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool punch = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      punch = punch || InputParser.GetPunch(player, overridePause);
    return punch;
  }

  public static bool GetPunchDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool punchDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      punchDown = punchDown || InputParser.GetPunchDown(player, overridePause);
    return punchDown;
  }

  public static bool GetPunchUp(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool punchUp = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      punchUp = punchUp || InputParser.GetPunchUp(player, overridePause);
    return punchUp;
  }

  public static bool GetTaunt(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool taunt = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      taunt = taunt || InputParser.GetTaunt(player, overridePause);
    return taunt;
  }

  public static bool GetTauntDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool tauntDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      tauntDown = tauntDown || InputParser.GetTauntDown(player, overridePause);
    return tauntDown;
  }

  public static bool GetTauntUp(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool tauntUp = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      tauntUp = tauntUp || InputParser.GetTauntUp(player, overridePause);
    return tauntUp;
  }

  public static bool GetMenuNext(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuNext = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuNext = menuNext || InputParser.GetMenuNext(player, overridePause);
    // The Return key counts only when overridePause is false, so an overriding caller sees
    // controller input alone.
    return menuNext || !overridePause && Input.GetKey(KeyCode.Return);
  }

  public static bool GetMenuNextDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuNextDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuNextDown = menuNextDown || InputParser.GetMenuNextDown(player, overridePause);
    return menuNextDown || !overridePause && Input.GetKeyDown(KeyCode.Return);
  }

  public static bool GetMenuNextUp(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuNextUp = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuNextUp = menuNextUp || InputParser.GetMenuNextUp(player, overridePause);
    return menuNextUp || !overridePause && Input.GetKeyUp(KeyCode.Return);
  }

  public static bool GetMenuBack(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuBack = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuBack = menuBack || InputParser.GetMenuBack(player, overridePause);
    // Escape is the keyboard counterpart of the back binding, with the same overridePause
    // condition as Return above.
    return menuBack || !overridePause && Input.GetKey(KeyCode.Escape);
  }

  public static bool GetMenuBackDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuBackDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuBackDown = menuBackDown || InputParser.GetMenuBackDown(player, overridePause);
    return menuBackDown || !overridePause && Input.GetKeyDown(KeyCode.Escape);
  }

  public static bool GetMenuBackUp(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool menuBackUp = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      menuBackUp = menuBackUp || InputParser.GetMenuBackUp(player, overridePause);
    return menuBackUp || !overridePause && Input.GetKeyUp(KeyCode.Escape);
  }

  /// <summary>
  /// Only the Down form is aggregated here. It is true when any player pressed a menu confirm or
  /// back binding; the keyboard keys are not included because the per-player GetAnyDown does not
  /// read them.
  /// </summary>
  public static bool GetAnyDown(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return false;
    bool anyDown = false;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
      anyDown = anyDown || InputParser.GetAnyDown(player, overridePause);
    return anyDown;
  }

  public static bool GetTouching(bool overridePause = false)
  {
    // A held left mouse button counts as touching only while a GameObject named _PadCamera exists.
    // The bool cast uses Unity's object existence test.
    return Input.GetMouseButton(0) && (bool) GameObject.Find("_PadCamera");
  }

  public static Vector3 GetTouchPos(bool overridePause = false)
  {
    GameObject padCamera = GameObject.Find("_PadCamera");
    // Projects the mouse position through the pad camera into world space; without that object it
    // returns (0, 0, -10).
    return padCamera != null ? padCamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition) : new Vector3(0.0f, 0.0f, -10f);
  }

  /// <summary>
  /// Returns 99 for a Return press, the index of a player whose Start binding went down, or -1 for
  /// no press or while paused.
  /// </summary>
  public static int GetPause(bool overridePause = false)
  {
    if (InputParser.pause && !overridePause)
      return -1;
    // Return is tested before any controller, so it wins over a Start press in the same frame.
    if (Input.GetKeyDown(KeyCode.Return))
      return 99;
    for (int player = 0; player < InputParser.ControllerCount(); ++player)
    {
      // Escape is tested inside the loop, so an Escape press returns 0 on the first iteration,
      // before later players' Start bindings are checked.
      if (CustomInput.GetDown(player, CustomInput.InputIndex.Start, true, true) || Input.GetKeyDown(KeyCode.Escape))
        return player;
    }
    return -1;
  }

  public static bool GetShake(int player) => false;

  public static bool Rumble(int player, int length = 2) => false;

  /// <summary>
  /// Maps true to 1 and false to 0 for the axis subtraction above.
  /// </summary>
  private static int BoolToInt(bool tempBool) => !tempBool ? 0 : 1;
}
