using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using InputIndex = CustomInput.InputIndex;

public class ControlsMenu : MonoBehaviour
{
    // points to the activePlayer slot in KeyboardControls
    public int activePlayer;

    // the text fields with the current settings
    public TextMesh[] inputNames;
    public TextMesh[] keyboardInputs;
    public TextMesh[] joystickInputs;
    public Color inactiveColor;
    public Color activeColor;

    // ensure prior initialisation before Switch is called
    private bool initialized;

    /// <summary>
    /// Switch runs on the first Update rather than in Start so other components have initialised.
    /// </summary>
    void Update()
    {
        if (!initialized) {
            Switch(activePlayer);
            initialized = true;
        }
    }

    // updates controls panel to display controls of new player
    public void Switch(int tarActive)
    {
        activePlayer = tarActive;
        for (int i = 0; i < keyboardInputs.Length; i++)
        {
            keyboardInputs[i].text = CustomInput.ToString(activePlayer, i);
            joystickInputs[i].text = CustomInput.JoyToString(activePlayer, i);
        }
    }

    public void SetControls() {
        if (CustomInput.lastWasKeyboard)
        {
            StartCoroutine(SetKeyboardControls(activePlayer));
        }
        else
        {
            StartCoroutine(SetJoystickControls(activePlayer));
        }
    }

    private IEnumerator SetKeyboardControls(int playerNum)
    {
        CustomInput.blockInputs = true;
        // The pause lets the button that opened this menu be released before recording starts.
        yield return new WaitForSeconds(.2f);
        // intialise with "invalid" so they can be used to wait for input
        int tempIn = 0;
        // Keyboard binding stops one short of the joystick count, so the last input keeps its
        // keyboard key.
        for (int i = 0; i < CustomInput.GetInputCount() - 1; i++)
        {
            // set input field to indicate awaiting input
            inputNames[i].color = activeColor;
            keyboardInputs[i].color = activeColor;
            // wait for user to release "input"
            while (tempIn != 0)
            {
                tempIn = CustomInput.CheckKeys();
                yield return new WaitForEndOfFrame();
            }
            // wait for and record input
            while (tempIn == 0)
            {
                tempIn = CustomInput.CheckKeys();
                yield return new WaitForEndOfFrame();
            }
            // finish recording input and update display
            CustomInput.Set(playerNum, (InputIndex)i, tempIn);
            keyboardInputs[i].text = CustomInput.ToString(tempIn);
            inputNames[i].color = inactiveColor;
            keyboardInputs[i].color = inactiveColor;
        }
        yield return new WaitForSeconds(.2f);
        // Saves only after every input is set; leaving midway keeps inputs blocked and unsaved.
        CustomInput.Save();
        // Inputs stay blocked for the whole coroutine, so no menu clicks are handled while
        // rebinding.
        CustomInput.blockInputs = false;
    }

    private IEnumerator SetJoystickControls(int playerNum)
    {
        CustomInput.blockInputs = true;
        yield return new WaitForSeconds(.2f);
        // intialise with "invalid" so they can be used to wait for input
        int tempIn = 0;
        // All inputs are bound on gamepads, unlike the keyboard loop.
        for (int i = 0; i < CustomInput.GetInputCount(); i++)
        {
            // set input field to indicate awaiting input
            inputNames[i].color = activeColor;
            joystickInputs[i].color = activeColor;
            // wait for user to release "input"
            while (tempIn != 0)
            {
                tempIn = CustomInput.CheckControllers();
                yield return new WaitForEndOfFrame();
            }
            // wait for and record input
            while (tempIn == 0)
            {
                tempIn = CustomInput.CheckControllers();
                yield return new WaitForEndOfFrame();
            }
            // finish recording input and update display
            CustomInput.SetJoy(playerNum, (InputIndex)i, tempIn);
            // Written through ToString, not JoyToString as Switch uses, so the text can differ
            // after the next Switch.
            joystickInputs[i].text = CustomInput.ToString(tempIn);
            inputNames[i].color = inactiveColor;
            joystickInputs[i].color = inactiveColor;
        }
        yield return new WaitForSeconds(.2f);
        CustomInput.Save();
        CustomInput.blockInputs = false;
    }
}
