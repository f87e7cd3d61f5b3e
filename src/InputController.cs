/*
 * Builds per-player input lookups for two players. Awake loads keyboard key names from
 * KeyboardBindings.txt, falling back to the constructor defaults, into two PlayerActions sets. It
 * then maps each connected InControl device's buttons, sticks and D-pad to named actions, and
 * rebuilds that map whenever a device attaches. Other scripts reach it through the static Instance
 * and read GetInputActions, GetDefaultAction and GetDefaultActionKeys.
 */
using System.Collections.Generic;
using System.IO;
using InControl;
using UnityEngine;

public class InputController : MonoBehaviour
{
    public static InputController Instance;
    /// <summary>
    /// Index 0 is player one and index 1 is player two; both arrays are fixed at two slots.
    /// </summary>
    private PlayerActions[] _defaultActions = new PlayerActions[2];
    /// <summary>
    /// A slot stays null until a device exists at that index, so GetInputActions returns null for a
    /// player with no device.
    /// </summary>
    private Dictionary<string, InputControl[]>[] _inputActions = new Dictionary<string, InputControl[]>[2];

    public InputDevice P1Joystick;
    public InputDevice P2Joystick;

    private JSONPlayerActions _defaultJSONActions;

    private void Awake()
    {
        // A later controller leaves the first one as Instance but still builds its own bindings
        // and subscribes.
        if (Instance == null)
        {
            Instance = this;
        }
        
        SetDefaultActions();
        // Null is passed because SetInputActions ignores its argument and rescans the whole device
        // list.
        SetInputActions(null);

        // It is removed again in OnDestroy, so a destroyed controller no longer receives attach
        // events.
        InControl.InputManager.OnDeviceAttached += SetInputActions;
    }

    private void OnDestroy()
    {
        InControl.InputManager.OnDeviceAttached -= SetInputActions;
    }

    public int DeviceCount => InputManager.Devices.Count;

    public InputDevice GetDevice(int player)
    {
        // An out-of-range index throws from the device list, and the catch turns that into null.
        // With one pad attached, GetDevice(1) returns null.
        try
        {
            return InputManager.Devices[player];
        }
        catch
        {
            Debug.Log("No device available, using default keyboard controls instead");
            return null;
        }
    }

    void SetInputActions(InputDevice attachedDevice)
    {
        // Each rescan rebuilds the map for every index that has a device. An index with no device
        // keeps whatever map it had before.
        for (var i = 0; i < 2; i++)
        {
            var device = GetDevice(i);
            if (device == null) continue;

            // Each name lists its controls in lookup order. Confirm and Cancel reuse Action1 and
            // Action2, the same buttons as Jump.
            _inputActions[i] = new Dictionary<string, InputControl[]>
            {
                {
                    "Jump", new[]
                    {
                        device.Action1, device.Action2
                    }
                },
                {
                    "Dash", new[]
                    {
                        device.Action3, device.Action4,
                    }
                },
                {
                    "Left", new[]
                    {
                        device.LeftStickLeft, device.DPadLeft
                    }
                },
                {
                    "Right", new[]
                    {
                        device.LeftStickRight, device.DPadRight
                    }
                },
                {
                    "Up", new[]
                    {
                        device.LeftStickUp, device.DPadUp
                    }
                },
                {
                    "Down", new[]
                    {
                        device.LeftStickDown, device.DPadDown
                    }
                },
                {
                    "StickX", new[]
                    {
                        device.LeftStickX, device.DPadX
                    }
                },
                {
                    "StickY", new[]
                    {
                        device.LeftStickY, device.DPadY
                    }
                },

                {
                    "Confirm", new[]
                    {
                        device.Action1
                    }
                },
                {
                    "Cancel", new[]
                    {
                        device.Action2
                    }
                }
            };
        }
    }
    
    public Dictionary<string, InputControl[]> GetInputActions(int player) => _inputActions[player];

    private void SetDefaultActions()
    {
        // GetDirectoryName of dataPath gives its parent folder, so the file is looked for next to
        // the data folder.
        string filePath = Path.GetDirectoryName(Application.dataPath) + "/KeyboardBindings.txt";
        _defaultJSONActions = new JSONPlayerActions();

        if (File.Exists(filePath))
        {
            try
            {
                var fileContents = File.ReadAllText(filePath);
                // On any read or parse error, or a name missing from StringToKey, the defaults set
                // above stay in use.
                var actions = JsonUtility.FromJson<JSONPlayerActions>(fileContents);
                // The lookup results are discarded; the lookups run only so that any throw happens
                // inside this try, before the parsed names replace the defaults.
                foreach (var key in new[] { actions.P1Up, actions.P1Down, actions.P1Left, actions.P1Right, actions.P1Dash, actions.P1Jump,
                             actions.P2Up, actions.P2Down, actions.P2Left, actions.P2Right, actions.P2Dash, actions.P2Jump })
                    KeyCodeUtil.GetKey(key);
                _defaultJSONActions = actions;
            }
            catch
            {
                Debug.Log("Couldn't read JSON keybindings file. Using default instead");
            }
        }

        for (int i = 0; i < _defaultActions.Length; i++)
        {
            _defaultActions[i] = new PlayerActions();

            // Player 0 uses the P1 fields and every other index uses P2. Each name goes through
            // KeyCodeUtil.GetKey, and every name was found there above.
            _defaultActions[i].Up.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Up)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Up));
            _defaultActions[i].Left.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Left)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Left));
            _defaultActions[i].Down.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Down)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Down));
            _defaultActions[i].Right.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Right)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Right));

            _defaultActions[i].Dash.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Dash)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Dash));
            _defaultActions[i].Jump.AddDefaultBinding(i == 0
                ? KeyCodeUtil.GetKey(_defaultJSONActions.P1Jump)
                : KeyCodeUtil.GetKey(_defaultJSONActions.P2Jump));
        }
    }

    public JSONPlayerActions GetDefaultActionKeys()
    {
        return _defaultJSONActions;
    }

    /// <summary>
    /// Valid for player 0 or 1 only; any other index throws.
    /// </summary>
    public PlayerActions GetDefaultAction(int player)
    {
        return _defaultActions[player];
    }
}
