/*
 * Rebinds one control for MenuObjectSettings.controlsPlayer. Activating the entry moves it from
 * selected to active, and while active each frame blocks other input and waits for a key or
 * controller button. A captured input is unbound from any other control, stored, and then
 * WaitAndUnblock moves selection down and restores input after 0.2 seconds. Escape cancels the
 * capture the same way. The label shows the current binding every frame.
 */
using UnityEngine;
using System.Collections;

public class MenuObjectControls : MenuObject
{
    /// <summary>
    /// Static, separate from the inherited instance field; when true, no entry listens for a new
    /// binding.
    /// </summary>
    public static bool blocked;
    public ControlTypes setControl;
    public LocalizedText nameObject;
    public TextMesh unbindText;
    public SpriteRenderer unbindSprite;
    private SetControlsStates state;
    private float cooldown;
    private bool waitingAndUnblocking;
    private Renderer joystickBox1, joystickBox2;

    protected override void AtStart()
    {
        unbindText.text = "";
        unbindSprite.enabled = false;
    }

    /// <summary>
    /// The guide renderers are looked up by name each frame until found.
    /// </summary>
    protected override void AtUpdate()
    {
        // Find the joystick guide
        if (!joystickBox1)
            joystickBox1 = GameObject.Find("BoxEsc").GetComponent<Renderer>();

		if (!joystickBox2)
			joystickBox2 = GameObject.Find("IconEsc").GetComponent<Renderer>();

        // Listening runs only once the static cooldown set by Activate has expired, so the
        // confirming press is not captured.
        if (cooldownTimer <= 0 && selected && state == SetControlsStates.active && !blocked)
        {
            // Escape cancels; WaitAndUnblock also jumps to the down neighbour.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                StartCoroutine("WaitAndUnblock");

                state = SetControlsStates.selected;

                // Remove control guide
                if (joystickBox1)
                    joystickBox1.enabled = false;

                if (joystickBox2)
                    joystickBox2.enabled = false;
            } else
            {
                // Other input is blocked while listening so the captured press does not also
                // navigate.
                CustomInput.blockInputs = true;
                InputParser.pause = true;
                ClickCheck.instance.Stop();

                if (MenuObjectSettings.controlsType)
                    SetControllerControls();
                else
                    SetKeyboardControls();

                // Show control guide
                if (joystickBox1)
                    joystickBox1.enabled = true;

                if (joystickBox2)
                    joystickBox2.enabled = true;
            }
        }
        // Keeps state in step with selection and hides the guide when not listening.
        if (!selected && state != SetControlsStates.unselected)
        {
            state = SetControlsStates.unselected;

            // Hide control guide
            if (joystickBox1)
                joystickBox1.enabled = false;

            if (joystickBox2)
                joystickBox2.enabled = false;
        }
        if (selected && state == SetControlsStates.unselected)
        {
            state = SetControlsStates.selected;

            // Hide control guide
            if (joystickBox1)
                joystickBox1.enabled = false;

            if (joystickBox2)
                joystickBox2.enabled = false;
        }

        // controlsType true shows controller names, otherwise keyboard names.
        if (MenuObjectSettings.controlsType)
            nameObject.Write(CustomInput.JoyToString(MenuObjectSettings.controlsPlayer, (int)setControl));
        else
            nameObject.Write(CustomInput.ToString(MenuObjectSettings.controlsPlayer, (int)setControl));
    }

    protected override void Activate()
    {

        if (state == SetControlsStates.selected && cooldownTimer <= 0)
        {
            // Start can be rebound only in controller mode.
            if (setControl != ControlTypes.Start || MenuObjectSettings.controlsType)
            {
                cooldownTimer = .2f;

                state = SetControlsStates.active;

                unbindText.text = "";
                unbindSprite.enabled = false;
            }
        }
    }

    private void SetControllerControls()
    {
        int tempIn = CustomInput.CheckControllersDown();

        // Zero means nothing was pressed this frame.
        if (tempIn != 0)
        {
            // Clears the same input from other controls before binding it here.
            Unbind(tempIn);

            CustomInput.SetJoy(MenuObjectSettings.controlsPlayer, (CustomInput.InputIndex)setControl, tempIn);

            StartCoroutine("WaitAndUnblock");
        }
    }

    private void SetKeyboardControls()
    {
        int tempIn = CustomInput.CheckKeysDown();

        if (tempIn != 0)
        {
            Unbind(tempIn);

            CustomInput.Set(MenuObjectSettings.controlsPlayer, (CustomInput.InputIndex)setControl, tempIn);

            StartCoroutine("WaitAndUnblock");
        }
    }

    private void Unbind(int tempIn)
    {
        string unbind = CustomInput.Unbind(tempIn, MenuObjectSettings.controlsPlayer, (int)setControl);
        // An empty result means nothing else was bound to that input.
        if (unbind != "" && unbindText != null)
        {
            unbindText.text = unbind;
            unbindSprite.enabled = true;
        }
    }

    IEnumerator WaitAndUnblock()
    {
        waitingAndUnblocking = true;
        state = SetControlsStates.selected;

        // Hide control guide
        if (joystickBox1)
            joystickBox1.enabled = false;

        if (joystickBox2)
            joystickBox2.enabled = false;

        Jump(down, directions.down);

        // Input stays blocked for 0.2 seconds so the binding press is not read as menu input.
        yield return new WaitForSeconds(.2f);
        CustomInput.blockInputs = false;
        ClickCheck.instance.Play();
        InputParser.pause = false;

        waitingAndUnblocking = false;
    }

    public SetControlsStates GetState()
    {
        return state;
    }
}
