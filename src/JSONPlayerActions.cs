/*
 * Holds the keyboard key names for both players as strings that JsonUtility can fill from the
 * bindings file. Constructor values stand whenever no file is read.
 */
using UnityEngine;

public class JSONPlayerActions
{
    public string Note;

    public string P1Up;
    public string P1Down;
    public string P1Left;
    public string P1Right;

    public string P1Dash;
    public string P1Jump;

    public string P2Up;
    public string P2Down;
    public string P2Left;
    public string P2Right;

    public string P2Dash;
    public string P2Jump;

    /// <summary>
    /// Each default name is a key in KeyCodeUtil.StringToKey, so the fallback bindings resolve
    /// without a throw.
    /// </summary>
    public JSONPlayerActions()
    {
        P1Up = "w";
        P1Down = "s";
        P1Left = "a";
        P1Right = "d";
        P1Dash = "f";
        P1Jump = "space";
        P2Up = "up";
        P2Down = "down";
        P2Left = "left";
        P2Right = "right";
        P2Dash = ";";
        P2Jump = "quote";
    }
}
