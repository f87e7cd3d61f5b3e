/*
 * Asset holding a sound's key, its main path, alternate variation paths and its SoundInfo.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundScriptable", menuName = "Custom/SoundScriptable", order = 1)]
public class SoundScriptable : ScriptableObject
{
    public string Key;
    public string Path;

    public List<string> VariationsPaths;
    
    public SoundInfo Info;
}
