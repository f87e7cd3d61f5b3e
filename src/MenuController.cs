/*
 * Runs a menu built from child MenuOption components, driven by Unity's keyboard axes and buttons
 * plus any InControl pads. Awake collects and initializes the options, then hides the menu.
 * OpenMenu records the device count, shows the canvas and highlights the first available option,
 * then turns input on after the end of that frame. Update steps the highlight with a short
 * cooldown between steps and selects on confirm. On cancel it selects an active field or returns
 * control to AboveMenu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public CanvasGroup Canvas;

    private MenuOption[] Options;
    /// <summary>
    /// Index of the highlighted option. HighlightOption and the step loops move it onto an
    /// available option whenever one exists.
    /// </summary>
    private int _currOption = 0;
    public float OptionSelectBuffer = 0.1f;

    private bool _menuInteractable;
    private bool _canOptionDirection = false;
    /// <summary>
    /// Steps are allowed only outside the cooldown, with no field active and at least one option
    /// available. The step loops never end when nothing is available, so that check must stay.
    /// </summary>
    private bool CanOptionDirection => _canOptionDirection && AnyAvailable() && !FieldActive;

    private bool AnyAvailable() => Options.Any(x => x.Available);

    public bool FieldActive;

    public MenuController AboveMenu;
    public GameEvent ExitMenuEvent;

    public SoundScriptable MenuScrollSound;

    /// <summary>
    /// Read only in OpenMenu, so pads attached while the menu is open are not polled until it
    /// reopens.
    /// </summary>
    private int _activeDevices;

    [Header("DEBUG")]
    public bool AutoSelect;

    void Awake()
    {
        Options = GetComponentsInChildren<MenuOption>();

        foreach (MenuOption option in Options)
        {
            option.Initialize(this);
        }

        CloseMenu();
    }

    public void OpenMenu()
    {
        _activeDevices = InputController.Instance.DeviceCount;
        StartCoroutine(EnableMenu());
    }

    public void CloseMenu()
    {
        DisableMenu();
    }

    void Update()
    {
        if (!_menuInteractable) return;

        if (CanOptionDirection)
        {
            // Positive vertical input calls OptionDown, which decrements _currOption. Negative
            // input calls OptionUp, which increments it.
            if (Input.GetAxis("Vertical") > 0 || GetInputAxis("StickY") > 0)
            {
                OptionDown();
            }
            else if (Input.GetAxis("Vertical") < 0 || GetInputAxis("StickY") < 0)
            {
                OptionUp();
            }
        }

        if (Input.GetButtonDown("Start") || Input.GetButtonDown("Submit") || GetButtonDown("Confirm"))
        {
            SelectOption();
        }

        // While FieldActive is set, cancel runs SelectOption on the current option instead of
        // leaving the menu.
        if (Input.GetButtonDown("Cancel") || GetButtonDown("Cancel"))
        {
            if (FieldActive)
            {
                SelectOption();
            }
            else
            {
                ExitMenu();
            }
        }
    }

    /// <summary>
    /// True once any polled device reports the button pressed this frame; after a hit, the
    /// remaining devices are not queried.
    /// </summary>
    bool GetButtonDown(string button)
    {
        var result = false;

        for (var i = 0; i < _activeDevices; i++)
        {
            if (!result)
            {
                result = GetButtonDown(button, i);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first nonzero axis value in device order, so player 0 wins when both move.
    /// Returns 0 when no device moves or none is counted.
    /// </summary>
    float GetInputAxis(string axis)
    {
        var result = 0f;

        for (var i = 0; i < _activeDevices; i++)
        {
            result = GetInputAxis(axis, i);
            if (result != 0)
            {
                return result;
            }
        }

        return result;
    }


    void ExitMenu()
    {
        // A menu with no AboveMenu ignores cancel completely.
        if (AboveMenu == null) return;
        CloseMenu();
        AboveMenu.OpenMenu();
        ExitMenuEvent.Raise();
    }

    IEnumerator EnableMenu()
    {
        // Direction input is allowed at once, even if a cooldown from an earlier step is still
        // pending.
        _canOptionDirection = true;
        HighlightOption(0);

        Canvas.alpha = 1;

        // Input is turned on only after this frame ends, so Update ignores input during the frame
        // the menu opened.
        yield return new WaitForEndOfFrame();

        SetInteractable(true);
        if (AutoSelect)
        {
            StartCoroutine(AutoSelectRoutine());
        }
    }

    IEnumerator AutoSelectRoutine()
    {
        yield return new WaitForSeconds(1f);
        SelectOption();
    }

    void DisableMenu()
    {
        Canvas.alpha = 0f;
        SetInteractable(false);
    }

    /// <summary>
    /// Moves forward with wraparound past unavailable options; with three options at index 2, the
    /// next index is 0. It needs at least one available option to stop.
    /// </summary>
    void OptionUp()
    {
        do
        {
            _currOption++;
            if (_currOption >= Options.Length)
            {
                _currOption = 0;
            }
        } while (!Options[_currOption].Available);

        HighlightOption(_currOption);
        StartCoroutine(OptionDirectionBufferRoutine());
        AudioManager.Instance.Play(MenuScrollSound);
    }

    /// <summary>
    /// Moves backward the same way; from index 0 it wraps to the last option.
    /// </summary>
    void OptionDown()
    {
        do
        {
            _currOption--;
            if (_currOption < 0)
            {
                _currOption = Options.Length - 1;
            }
        } while (!Options[_currOption].Available);

        HighlightOption(_currOption);
        StartCoroutine(OptionDirectionBufferRoutine());
        AudioManager.Instance.Play(MenuScrollSound);
    }

    /// <summary>
    /// Blocks further steps for OptionSelectBuffer seconds, so a held stick moves one option per
    /// buffer period instead of one per frame.
    /// </summary>
    IEnumerator OptionDirectionBufferRoutine()
    {
        _canOptionDirection = false;
        yield return new WaitForSeconds(OptionSelectBuffer);
        _canOptionDirection = true;
    }

    void SetInteractable(bool interactable)
    {
        _menuInteractable = interactable;
    }

    void HighlightOption(int option)
    {
        // An unavailable target is swapped for the next one down through OptionDown, which also
        // plays the scroll sound and starts the cooldown. With nothing available, the requested
        // index is highlighted anyway.
        if (!Options[option].Available && AnyAvailable())
        {
            OptionDown();
            return;
        }

        for (int i = 0; i < Options.Length; i++)
        {
            if (i == option)
            {
                Options[i].Highlight();
                _currOption = i;
            }
            else
            {
                Options[i].Dehighlight();
            }
        }
    }

    public void SelectOption()
    {
        // Selecting an unavailable option does nothing.
        if (!Options[_currOption].Available) return;
        Options[_currOption].Select();
        if (Options[_currOption].CloseMenuOnSelect)
        {
            CloseMenu();
        }
    }

    protected bool GetButtonDown(string button, int player)
    {
        // The device check comes first because a player with no device has no input map, and
        // GetInput would index a null dictionary.
        return InputController.Instance.GetDevice(player) != null
                && GetInput(button, player) != null
                && GetInput(button, player).WasPressed;
    }

    protected bool GetButtonUp(string button, int player)
    {
        return GetInput(button, player) != null && GetInput(button, player).WasReleased;
    }

    private InputControl GetInput(string input, int player)
    {
        // Takes the first control for the action whose state changed this frame, so any listed
        // button can trigger it. Returns null if none changed.
        return InputActions(player)[input].FirstOrDefault(x => x.HasChanged);
    }

    private InputControl GetInputAxis(string input, int player)
    {
        // Uses the first pressed control, or else the first listed one, so the stick's reading is
        // returned when nothing is pressed.
        return InputActions(player)[input].FirstOrDefault(x => x.IsPressed) ?? InputActions(player)[input][0];
    }

    PlayerActions DefaultActions(int player)
    {
        return InputController.Instance.GetDefaultAction(player);
    }

    private Dictionary<string, InputControl[]> InputActions(int player) =>
        InputController.Instance.GetInputActions(player);
}
