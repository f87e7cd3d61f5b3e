/*
 * Turns key-name strings into Unity KeyCode values and InControl Key values through two lookup
 * tables. Both getters lowercase the name first and throw KeyNotFoundException for a name with no
 * entry. InputController relies on that throw to reject a bindings file with an unknown name.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public static class KeyCodeUtil
{
    /// <summary>
    /// Single digits map to numeric keypad keys here, so "1" gives KeyCode.Keypad1. Both "space"
    /// and "spacebar" give KeyCode.Space.
    /// </summary>
    public static Dictionary<string, KeyCode> StringToKeyCode = new Dictionary<string, KeyCode>()
    {
        {"a", KeyCode.A},
        {"b", KeyCode.B},
        {"c", KeyCode.C},
        {"d", KeyCode.D},
        {"e", KeyCode.E},

        {"f", KeyCode.F},
        {"g", KeyCode.G},
        {"h", KeyCode.H},
        {"i", KeyCode.I},
        {"j", KeyCode.J},

        {"k", KeyCode.K},
        {"l", KeyCode.L},
        {"m", KeyCode.M},
        {"n", KeyCode.N},
        {"o", KeyCode.O},

        {"p", KeyCode.P},
        {"q", KeyCode.Q},
        {"r", KeyCode.R},
        {"s", KeyCode.S},
        {"t", KeyCode.T},

        {"u", KeyCode.U},
        {"v", KeyCode.V},
        {"w", KeyCode.W},
        {"x", KeyCode.X},
        {"y", KeyCode.Y},

        {"z", KeyCode.Z},
        {"1", KeyCode.Keypad1},
        {"2", KeyCode.Keypad2},
        {"3", KeyCode.Keypad3},
        {"4", KeyCode.Keypad4},

        {"5", KeyCode.Keypad5},
        {"6", KeyCode.Keypad6},
        {"7", KeyCode.Keypad7},
        {"8", KeyCode.Keypad8},
        {"9", KeyCode.Keypad9},

        {"0", KeyCode.Keypad0},
        {"space", KeyCode.Space},
        {"spacebar", KeyCode.Space},
        {"!", KeyCode.Exclaim},
        {"quote", KeyCode.Quote},

        {"#", KeyCode.Hash},
        {"$", KeyCode.Dollar},
        {"&", KeyCode.Ampersand},
        {"\"", KeyCode.DoubleQuote},
        {"(", KeyCode.LeftParen},

        {")", KeyCode.RightParen},
        {"*", KeyCode.Asterisk},
        {"+", KeyCode.Plus},
        {",", KeyCode.Comma},
        {"-", KeyCode.Minus},

        {".", KeyCode.Period},
        {"/", KeyCode.Slash},
        {":", KeyCode.Colon},
        {";", KeyCode.Semicolon},
        {"<", KeyCode.Less},

        {"=", KeyCode.Equals},
        {">", KeyCode.Greater},
        {"?", KeyCode.Question},
        {"@", KeyCode.At},
        {"[", KeyCode.LeftBracket},

        {@"\", KeyCode.Backslash},
        {"]", KeyCode.RightBracket},
        {"^", KeyCode.Caret},
        {"_", KeyCode.Underscore},
        {"`", KeyCode.BackQuote},

        {"Q", KeyCode.Alpha1},
        {"W", KeyCode.Alpha2},
        {"E", KeyCode.Alpha3},
        {"R", KeyCode.Alpha4},
        {"T", KeyCode.Alpha5},

        {"Y", KeyCode.Alpha6},
        {"U", KeyCode.Alpha7},
        {"I", KeyCode.Alpha8},
        {"O", KeyCode.Alpha9},
        {"P", KeyCode.Alpha0},

        {"A", KeyCode.KeypadPeriod},
        {"B", KeyCode.KeypadDivide},
        {"C", KeyCode.KeypadMultiply},
        {"D", KeyCode.KeypadMinus},
        {"F", KeyCode.KeypadPlus},

        {"G", KeyCode.KeypadEquals},
    };


        /// <summary>
        /// Digits here map to the main number row, unlike StringToKeyCode, so "1" gives Key.Key1.
        /// Both "apostrophe" and "quote" give Key.Quote. Arrow keys are named "up", "down", "left"
        /// and "right".
        /// </summary>
        public static Dictionary<string, Key> StringToKey = new Dictionary<string, Key>()
    {
        {"1", Key.Key1},
        {"2", Key.Key2},
        {"3", Key.Key3},
        {"4", Key.Key4},
        {"5", Key.Key5},
        {"6", Key.Key6},
        {"7", Key.Key7},
        {"8", Key.Key8},
        {"9", Key.Key9},
        {"0", Key.Key0},

        {"a", Key.A},
        {"b", Key.B},
        {"c", Key.C},
        {"d", Key.D},
        {"e", Key.E},

        {"f", Key.F},
        {"g", Key.G},
        {"h", Key.H},
        {"i", Key.I},
        {"j", Key.J},

        {"k", Key.K},
        {"l", Key.L},
        {"m", Key.M},
        {"n", Key.N},
        {"o", Key.O},

        {"p", Key.P},
        {"q", Key.Q},
        {"r", Key.R},
        {"s", Key.S},
        {"t", Key.T},

        {"u", Key.U},
        {"v", Key.V},
        {"w", Key.W},
        {"x", Key.X},
        {"y", Key.Y},

        {"z", Key.Z},
        {"up", Key.UpArrow},
        {"down", Key.DownArrow},
        {"left", Key.LeftArrow},
        {"right", Key.RightArrow},

        {"space", Key.Space},
        {"spacebar", Key.Space},
        {",", Key.Comma},
        {"-", Key.Minus},
        {".", Key.Period},

        {"/", Key.Slash},
        {";", Key.Semicolon},
        {"apostrophe", Key.Quote },
        {"quote", Key.Quote},
        {"=", Key.Equals},

        {"[",  Key.LeftBracket},
        {"\\", Key.Backslash },
        {"]", Key.RightBracket },

    };

    /// <summary>
    /// Lowercasing first makes the lookup ignore case for lowercase entries, so "W" becomes "w" and
    /// gives KeyCode.W. A null name throws before any lookup.
    /// </summary>
    public static KeyCode GetKeyCode(string character)
    {
        return StringToKeyCode[character.ToLower()];
    }

     /// <summary>
     /// "UP" becomes "up" and gives Key.UpArrow. A name missing from StringToKey throws, and that
     /// throw is what SetDefaultActions catches.
     /// </summary>
     public static Key GetKey(string character)
    {
        return StringToKey[character.ToLower()];
    }
}
