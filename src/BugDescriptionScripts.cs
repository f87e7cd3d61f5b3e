using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines the player character says about a bug, by the direction of its fix; {0} is the thing's
/// name.
/// </summary>
public class BugDescriptionScripts : MonoBehaviour
    {
    public static BugDescriptionScripts Instance;

    public List<string> HigherLines;
    public List<string> LowerLines;
    public List<string> WrongLines;

    public void Awake()
        {
        if (Instance == null)
            Instance = this;
        }

    public string GetRandomLine(Bug.ChangeType changeType)
        {
        List<string> lines = changeType == Bug.ChangeType.Higher ? HigherLines
            : changeType == Bug.ChangeType.Lower ? LowerLines
            : WrongLines;

        return lines[Random.Range(0, lines.Count)];
        }
    }
