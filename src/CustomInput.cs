using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebindable controls. Each of the nine players has a keyboard key and a controller button for
/// every action, both held as KeyCode numbers (0 = unbound). By default player 0 plays on the
/// keyboard and players 1 to 8 on joysticks 1 to 8. Bindings are kept in PlayerPrefs.
/// </summary>
public static class CustomInput
{
	public enum InputIndex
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

	public const int players = 9;
	// Unity's numbering: JoystickButton0..19 (any joystick) = 330..349, then 20 codes a joystick,
	// Joystick1Button0 = 350 up to Joystick8Button19 = 509.
	public const int buttonsPerJoystick = 20;
	public const int joysticks = 8;

	/// <summary>
	/// While set, menu reads (the third argument of Get/GetDown/GetUp) answer false; game reads are
	/// not affected.
	/// </summary>
	public static bool blockInputs = false;
	/// <summary>
	/// Whether the last binding that answered was a keyboard key rather than a controller button.
	/// </summary>
	public static bool lastWasKeyboard = true;

	private static int[,] keys = new int[players, 8];
	private static int[,] joys = new int[players, 8];
	private static bool initialized = false;
	private static int[] keyboardCodes;

	private static readonly KeyCode[] defaultKeys = new KeyCode[]
	{
		KeyCode.UpArrow,
		KeyCode.DownArrow,
		KeyCode.LeftArrow,
		KeyCode.RightArrow,
		KeyCode.Z,
		KeyCode.X,
		KeyCode.C,
		KeyCode.Return
	};
	// Button numbers on the player's own joystick: A jumps, X attacks, B taunts (menu back),
	// Start pauses; the d-pad is taken as buttons 10 to 13.
	private static readonly int[] defaultButtons = new int[] { 10, 11, 12, 13, 0, 2, 1, 7 };

	public static void Init()
	{
		ResetBindings();
		for (int player = 0; player < players; player++)
		{
			Load("CustomInputKeys" + player, player, keys);
			Load("CustomInputJoy" + player, player, joys);
		}
		initialized = true;
	}

	public static void Save()
	{
		CheckInit();
		for (int player = 0; player < players; player++)
		{
			PlayerPrefs.SetString("CustomInputKeys" + player, Join(player, keys));
			PlayerPrefs.SetString("CustomInputJoy" + player, Join(player, joys));
		}
		PlayerPrefs.Save();
	}

	public static void ResetToDefault()
	{
		ResetBindings();
		initialized = true;
		Save();
	}

	public static void ResetToDefault(int player)
	{
		CheckInit();
		if (player < 0 || player >= players)
			return;
		for (int i = 0; i < GetInputCount(); i++)
		{
			keys[player, i] = DefaultKey(player, i);
			joys[player, i] = DefaultJoy(player, i);
		}
		Save();
	}

	public static int GetInputCount()
	{
		return Enum.GetValues(typeof(InputIndex)).Length;
	}

	public static bool Get(int player, InputIndex input, bool menu = false, bool noKeyboard = false)
	{
		return Read(player, input, menu, noKeyboard, 0);
	}

	public static bool GetDown(int player, InputIndex input, bool menu = false, bool noKeyboard = false)
	{
		return Read(player, input, menu, noKeyboard, 1);
	}

	public static bool GetUp(int player, InputIndex input, bool menu = false, bool noKeyboard = false)
	{
		return Read(player, input, menu, noKeyboard, 2);
	}

	/// <summary>
	/// mode 0 = held, 1 = pressed this frame, 2 = released this frame.
	/// </summary>
	private static bool Read(int player, InputIndex input, bool menu, bool noKeyboard, int mode)
	{
		if (menu && blockInputs)
			return false;
		if (player < 0 || player >= players)
			return false;
		CheckInit();
		if (!noKeyboard && Check(keys[player, (int)input], mode))
		{
			lastWasKeyboard = true;
			return true;
		}
		if (Check(joys[player, (int)input], mode))
		{
			lastWasKeyboard = false;
			return true;
		}
		return false;
	}

	private static bool Check(int code, int mode)
	{
		if (code == 0)
			return false;
		if (mode == 1)
			return Input.GetKeyDown((KeyCode)code);
		if (mode == 2)
			return Input.GetKeyUp((KeyCode)code);
		return Input.GetKey((KeyCode)code);
	}

	/// <summary>
	/// The first keyboard key held (CheckKeys) or pressed this frame (CheckKeysDown), or 0. Keyboard
	/// keys are the codes below Mouse0; Escape (the cancel key) is not offered.
	/// </summary>
	public static int CheckKeys()
	{
		return FindKey(false);
	}

	public static int CheckKeysDown()
	{
		return FindKey(true);
	}

	private static int FindKey(bool down)
	{
		if (keyboardCodes == null)
		{
			List<int> codes = new List<int>();
			foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
			{
				if (code != KeyCode.None && code != KeyCode.Escape && (int)code < (int)KeyCode.Mouse0 && !codes.Contains((int)code))
					codes.Add((int)code);
			}
			keyboardCodes = codes.ToArray();
		}
		for (int i = 0; i < keyboardCodes.Length; i++)
		{
			if (Check(keyboardCodes[i], down ? 1 : 0))
			{
				lastWasKeyboard = true;
				return keyboardCodes[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// The first button held (CheckControllers) or pressed this frame (CheckControllersDown) on any
	/// of the eight joysticks, as that joystick's own code (Joystick1Button0 and up), or 0.
	/// </summary>
	public static int CheckControllers()
	{
		return FindButton(false);
	}

	public static int CheckControllersDown()
	{
		return FindButton(true);
	}

	private static int FindButton(bool down)
	{
		for (int joystick = 1; joystick <= joysticks; joystick++)
		{
			for (int button = 0; button < buttonsPerJoystick; button++)
			{
				int code = JoystickCode(joystick, button);
				if (Check(code, down ? 1 : 0))
				{
					lastWasKeyboard = false;
					return code;
				}
			}
		}
		return 0;
	}

	public static void Set(int player, InputIndex input, int code)
	{
		CheckInit();
		if (player >= 0 && player < players)
			keys[player, (int)input] = code;
	}

	public static void SetJoy(int player, InputIndex input, int code)
	{
		CheckInit();
		if (player >= 0 && player < players)
			joys[player, (int)input] = code;
	}

	/// <summary>
	/// Frees code from any other action of this player that uses it (in the keyboard or controller
	/// list, whichever the code belongs to) and returns that action's name, or "" if nothing clashed.
	/// </summary>
	public static string Unbind(int code, int player, int input)
	{
		CheckInit();
		if (code == 0 || player < 0 || player >= players)
			return "";
		int[,] bindings = IsJoystick(code) ? joys : keys;
		string freed = "";
		for (int i = 0; i < GetInputCount(); i++)
		{
			if (i != input && bindings[player, i] == code)
			{
				bindings[player, i] = 0;
				freed = ((InputIndex)i).ToString();
			}
		}
		return freed;
	}

	/// <summary>
	/// Name of the player's keyboard key for an action.
	/// </summary>
	public static string ToString(int player, int input)
	{
		CheckInit();
		if (player < 0 || player >= players || input < 0 || input >= GetInputCount())
			return "";
		return ToString(keys[player, input]);
	}

	/// <summary>
	/// Name of the player's controller button for an action: "Button n", with the joystick number
	/// added when it is not the player's own joystick.
	/// </summary>
	public static string JoyToString(int player, int input)
	{
		CheckInit();
		if (player < 0 || player >= players || input < 0 || input >= GetInputCount())
			return "";
		int code = joys[player, input];
		if (code == 0)
			return "-";
		int joystick = JoystickOf(code);
		int button = ButtonOf(code);
		if (joystick == player)
			return "Button " + button;
		return ToString(code);
	}

	/// <summary>
	/// Display name of a binding code: "-" for none, "Joy n Button b" for a joystick button, the key
	/// name otherwise.
	/// </summary>
	public static string ToString(int code)
	{
		if (code == 0)
			return "-";
		if (IsJoystick(code))
		{
			int joystick = JoystickOf(code);
			if (joystick == 0)
				return "Button " + ButtonOf(code);
			return "Joy " + joystick + " Button " + ButtonOf(code);
		}
		switch ((KeyCode)code)
		{
			case KeyCode.UpArrow:
				return "Up";
			case KeyCode.DownArrow:
				return "Down";
			case KeyCode.LeftArrow:
				return "Left";
			case KeyCode.RightArrow:
				return "Right";
			case KeyCode.Return:
				return "Enter";
			case KeyCode.LeftParen:
				return "Left Parenthesis";
			case KeyCode.RightParen:
				return "Right Parenthesis";
		}
		string name = ((KeyCode)code).ToString();
		if (name.StartsWith("Alpha") && name.Length == 6)
			return name.Substring(5);
		return name;
	}

	private static void CheckInit()
	{
		if (!initialized)
			Init();
	}

	private static void ResetBindings()
	{
		for (int player = 0; player < players; player++)
		{
			for (int i = 0; i < GetInputCount(); i++)
			{
				keys[player, i] = DefaultKey(player, i);
				joys[player, i] = DefaultJoy(player, i);
			}
		}
	}

	private static int DefaultKey(int player, int input)
	{
		return player == 0 ? (int)defaultKeys[input] : 0;
	}

	private static int DefaultJoy(int player, int input)
	{
		return player >= 1 && player <= joysticks ? JoystickCode(player, defaultButtons[input]) : 0;
	}

	private static int JoystickCode(int joystick, int button)
	{
		return (int)KeyCode.JoystickButton0 + joystick * buttonsPerJoystick + button;
	}

	private static bool IsJoystick(int code)
	{
		return code >= (int)KeyCode.JoystickButton0 && code < (int)KeyCode.JoystickButton0 + (joysticks + 1) * buttonsPerJoystick;
	}

	private static int JoystickOf(int code)
	{
		return (code - (int)KeyCode.JoystickButton0) / buttonsPerJoystick;
	}

	private static int ButtonOf(int code)
	{
		return (code - (int)KeyCode.JoystickButton0) % buttonsPerJoystick;
	}

	private static string Join(int player, int[,] bindings)
	{
		string[] parts = new string[GetInputCount()];
		for (int i = 0; i < parts.Length; i++)
			parts[i] = bindings[player, i].ToString();
		return string.Join(",", parts);
	}

	/// <summary>
	/// Takes a stored list only when it holds one number per action; otherwise the defaults stay.
	/// </summary>
	private static void Load(string key, int player, int[,] bindings)
	{
		if (!PlayerPrefs.HasKey(key))
			return;
		string[] parts = PlayerPrefs.GetString(key, "").Split(',');
		if (parts.Length != GetInputCount())
			return;
		int[] codes = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i], out codes[i]))
				return;
		}
		for (int i = 0; i < codes.Length; i++)
			bindings[player, i] = codes[i];
	}
}
