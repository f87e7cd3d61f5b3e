// Stand-in for Unity's keyboard input (UnityEngine.Input, KeyCode): the host and tests press and release keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();

        /// <summary>Stand-in only: the key is down from the next frame on.</summary>
        public static void Press(KeyCode key) => next.Add(key);
        /// <summary>Stand-in only: the key is up from the next frame on.</summary>
        public static void Release(KeyCode key) => next.Remove(key);

        internal static void NextFrame()
        {
            last.Clear();
            last.UnionWith(held);
            held.Clear();
            held.UnionWith(next);
        }

        internal static void Reset() { held.Clear(); last.Clear(); next.Clear(); }
        internal static bool anyKey => held.Count > 0;
        internal static bool WasHeld(KeyCode key) => last.Contains(key);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);

        /// <summary>Unity's default axes: Vertical is the up/down arrows and W/S, Horizontal the left/right arrows and A/D.</summary>
        public static float GetAxis(string axisName)
        {
            var (negative, positive) = axisName == "Vertical" ? (new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W })
                : axisName == "Horizontal" ? (new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D })
                : (new KeyCode[0], new KeyCode[0]);
            float value = 0;
            foreach (var k in positive) if (GetKey(k)) { value += 1; break; }
            foreach (var k in negative) if (GetKey(k)) { value -= 1; break; }
            return value;
        }

        static KeyCode Button(string buttonName) => buttonName == "Submit" ? KeyCode.Return : buttonName == "Cancel" ? KeyCode.Escape : KeyCode.None;

        /// <summary>Submit is Return and Cancel is Escape; Start is a pad button with no key.</summary>
        public static bool GetButton(string buttonName) => GetKey(Button(buttonName));
        public static bool GetButtonDown(string buttonName) => GetKeyDown(Button(buttonName));
    }
}
