/*
 * Inspector-editable asset that holds one ControlMode value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ControlModeScriptable", menuName = "Custom/ControlModeScriptable", order = 1)]
public class ControlModeScriptable : ScriptableObject
{
    public ControlMode ControlMode;
}
