/*
 * Inspector-editable asset that holds one boolean value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BooleanScriptable", menuName = "Custom/BooleanScriptable", order = 1)]
public class BooleanScriptable : ScriptableObject
{
    public bool Value;
}
