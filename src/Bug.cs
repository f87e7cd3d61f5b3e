/*
 * Represents one adjustable setting of a feature (a type and trait pair), the values that count as
 * a fix, and the damage it deals while wrong. Both constructors and RandomizeBugSeverity finish
 * with SetChangeType, which records whether the fix lies above or below the current value;
 * GetBugDescription uses that result to pick a line of text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class Bug
    {
    public EThingType Type;
    public EThingTrait Trait;

    public int CurrentSettingValue = 5;
    /// <summary>
    /// RandomizeBugSeverity replaces this list; the type, trait and value constructor keeps this
    /// default.
    /// </summary>
    public List<int> AcceptableFixValues = new List<int>() { 1, 2, 4};
    public int RiskLevel = 1;
    public float Damage = 1f;
    public bool Critical;
    public bool Ignore;

    ChangeType _changeType;

    public Bug(EThingType type, EThingTrait trait, int currentValue)
        {
        Type = type;
        Trait = trait;
        CurrentSettingValue = currentValue;

        RiskLevel = 1;
        Damage = 1f * RiskLevel;
        Critical = false;
        Ignore = false;

        SetChangeType();
        }

    public Bug(Bug bug)
        {
        Type = bug.Type;
        Trait = bug.Trait;
        CurrentSettingValue = bug.CurrentSettingValue;
        // A new list, so changing the copy's acceptable values leaves the original untouched.
        AcceptableFixValues = new List<int>(bug.AcceptableFixValues);
        
        RiskLevel = bug.RiskLevel;
        Damage = bug.Damage;
        Critical = bug.Critical;
        Ignore = bug.Ignore;

        SetChangeType();
        }

    public void SetChangeType()
        {
        int higherValues = 0;
        int lowerValues = 0;

        foreach (int value in AcceptableFixValues)
            {
            if (value < CurrentSettingValue)
                lowerValues++;
            if (value > CurrentSettingValue)
                higherValues++;
            }

        // Wrong also covers an empty list or one holding only the current value. Example: current
        // 5 with {1, 2, 4} gives Lower, and {4, 7} gives Wrong.
        _changeType = ChangeType.Wrong;
        if (higherValues == 0 && lowerValues > 0)
            _changeType = ChangeType.Lower;
        if (lowerValues == 0 && higherValues > 0)
            _changeType = ChangeType.Higher;
        }

    public string GetBugDescription()
        {
        string thingType = Type.ToString();

        // Create bugs are described by their type alone.
        if (Trait != EThingTrait.Create)
            thingType += " " + Trait;

        return string.Format(BugDescriptionScripts.Instance.GetRandomLine(_changeType), thingType);
        }

    public void RandomizeBugSeverity()
        {
        // The integer Random.Range excludes its upper bound, so risk is 1 to 5 and damage is 0 to
        // 7 times risk. Critical needs more than 18, for example risk 3 with a roll of 7 gives 21.
        // Higher risk leaves fewer acceptable values (6 minus risk), each from 1 to 10, and
        // repeats are possible.
        RiskLevel = Random.Range(1, 6);
        Damage = Random.Range(0, 8) * RiskLevel;
        Critical = Damage > 18;

        List<int> newVals = new List<int>();
        int valuesToAdd = 6 - RiskLevel;
        for (int i = 0; i < valuesToAdd; i++)
            {
            newVals.Add(Random.Range(1, 11));
            }
        AcceptableFixValues = newVals;

        SetChangeType();
        }

    public enum ChangeType
        {
        Higher,
        Lower,
        Wrong
        }
    }
