// Stand-in for the InControl input plug-in: keyboard action sets read from the keyboard stand-in, and a gamepad whose controls the host or tests set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None, Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, Space, Comma, Minus, Period, Slash, Semicolon, Quote, Equals,
        LeftBracket, Backslash, RightBracket
    }

    public class PlayerAction
    {
        readonly List<KeyCode> _keys = new List<KeyCode>();
        public string Name { get; }
        public PlayerAction(string name) { Name = name; }

        /// <summary>Binds a key; Key0..Key9 are the number row.</summary>
        public void AddDefaultBinding(Key key)
        {
            string name = key.ToString();
            _keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), name.Length == 4 && name.StartsWith("Key") ? "Alpha" + name[3] : name));
        }

        public bool IsPressed => _keys.Any(Input.GetKey);
        public bool WasPressed => IsPressed && !_keys.Any(Input.WasHeld);
        public bool WasReleased => !IsPressed && _keys.Any(Input.WasHeld);
        public float Value => IsPressed ? 1 : 0;
    }

    /// <summary>The positive action's value less the negative one's.</summary>
    public class PlayerOneAxisAction
    {
        readonly PlayerAction _negative, _positive;
        internal PlayerOneAxisAction(PlayerAction negative, PlayerAction positive) { _negative = negative; _positive = positive; }
        public float Value => _positive.Value - _negative.Value;
        public static implicit operator float(PlayerOneAxisAction action) => action.Value;
    }

    public class PlayerActionSet
    {
        readonly List<PlayerAction> _actions = new List<PlayerAction>();

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name);
            _actions.Add(action);
            return action;
        }

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive) => new PlayerOneAxisAction(negative, positive);

        public PlayerAction GetPlayerActionByName(string name) => _actions.FirstOrDefault(a => a.Name == name);
    }

    /// <summary>One control of a pad: a value set from outside, read as pressed past half way; edges are per frame.</summary>
    public class InputControl
    {
        readonly Func<float> _source;
        float _next, _value;
        bool _last;

        public InputControl(string name, Func<float> source = null) { Name = name; _source = source; }
        public string Name { get; }

        /// <summary>Stand-in only: the value from the next frame on.</summary>
        public void Set(float value) => _next = value;

        internal void NextFrame()
        {
            _last = IsPressed;
            _value = _source?.Invoke() ?? _next;
        }

        internal float Next => _next;
        public float Value => _value;
        public bool IsPressed => Math.Abs(_value) > 0.5f;
        public bool WasPressed => IsPressed && !_last;
        public bool WasReleased => !IsPressed && _last;
        public bool HasChanged => IsPressed != _last;
        public static implicit operator float(InputControl control) => control.Value;
    }

    /// <summary>A gamepad; a rumble prints its intensity.</summary>
    public class InputDevice
    {
        public string Name { get; }
        public InputControl Action1, Action2, Action3, Action4, LeftStickX, LeftStickY, DPadX, DPadY;
        public InputControl LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown, DPadLeft, DPadRight, DPadUp, DPadDown;
        internal readonly List<InputControl> controls = new List<InputControl>();

        public InputDevice(string name)
        {
            Name = name;
            InputControl Control(string controlName, Func<float> source = null)
            {
                var c = new InputControl(controlName, source);
                controls.Add(c);
                return c;
            }
            Action1 = Control("Action1"); Action2 = Control("Action2"); Action3 = Control("Action3"); Action4 = Control("Action4");
            LeftStickX = Control("LeftStickX"); LeftStickY = Control("LeftStickY"); DPadX = Control("DPadX"); DPadY = Control("DPadY");
            LeftStickLeft = Control("LeftStickLeft", () => Math.Max(0, -LeftStickX.Next));
            LeftStickRight = Control("LeftStickRight", () => Math.Max(0, LeftStickX.Next));
            LeftStickDown = Control("LeftStickDown", () => Math.Max(0, -LeftStickY.Next));
            LeftStickUp = Control("LeftStickUp", () => Math.Max(0, LeftStickY.Next));
            DPadLeft = Control("DPadLeft", () => Math.Max(0, -DPadX.Next));
            DPadRight = Control("DPadRight", () => Math.Max(0, DPadX.Next));
            DPadDown = Control("DPadDown", () => Math.Max(0, -DPadY.Next));
            DPadUp = Control("DPadUp", () => Math.Max(0, DPadY.Next));
        }

        /// <summary>Stand-in only: finds a control by name, in any case.</summary>
        public InputControl GetControl(string name) => controls.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// InControl sends this intensity to the pad's motors; this stub only writes it to the
        /// console, and StopVibration writes 0.
        /// </summary>
        public void Vibrate(float intensity) => Console.WriteLine($"rumble: {intensity}");
        public void StopVibration() => Console.WriteLine("rumble: 0");
    }

    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        public static ReadOnlyCollection<InputDevice> Devices => devices.AsReadOnly();
        public static event Action<InputDevice> OnDeviceAttached;

        public static bool AnyKeyIsPressed => Input.anyKey || devices.Any(d => d.controls.Any(c => c.IsPressed));

        /// <summary>Plugs a pad in.</summary>
        public static void AttachDevice(InputDevice device)
        {
            devices.Add(device);
            OnDeviceAttached?.Invoke(device);
        }

        internal static void NextFrame()
        {
            foreach (var d in devices) foreach (var c in d.controls) c.NextFrame();
        }

        internal static void Reset()
        {
            devices.Clear();
            OnDeviceAttached = null;
        }
    }
}
