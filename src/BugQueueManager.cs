/*
 * Moves bugs through their lifecycle: active in the queue, closed after a submitted fix, placed in
 * a build, then completed or moved to IncomingBugs. The front of ActiveBugs is the current bug,
 * cached together with its starting value so an ignored bug can be reset. ResolveBug writes each
 * bug's chosen value into ThingManager. When that value is acceptable, it also returns a fresh
 * copy to BugCreator's pool, so a fixed setting can break again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BugQueueManager : MonoBehaviour
    {
    Bug _currentBug;

    [SerializeField]
    public List<Bug> ActiveBugs;
    public List<Bug> ClosedBugs;
    public List<Bug> BugFixesInNewBuild;
    public List<Bug> IncomingBugs;
    public List<Bug> CompletedBugs;

    public Coroutine GenerationRoutine;
    public float Damage = 100f;

    /// <summary>
    /// The current bug's setting at the moment it became current; IgnoreBug restores it.
    /// </summary>
    int _originalValue;

    public void Awake()
        {
        ActiveBugs = new List<Bug>();
        ClosedBugs = new List<Bug>();
        IncomingBugs = new List<Bug>();
        BugFixesInNewBuild = new List<Bug>();
        CompletedBugs = new List<Bug>();

        Damage = 100f;
        _currentBug = null;
        }

    public void GenerateNewBug()
        {
        Bug bug = BugCreator.Instance.GrabBugFromPool();
        if(bug != null)
            {
            bug.RandomizeBugSeverity();
            ActiveBugs.Add(bug);
            GetCurrentBug();
            }
        }

    public void UpdateActiveBug()
        {
        // Needs a non-empty ActiveBugs list; GetCurrentBug checks this before calling.
        _currentBug = ActiveBugs[0];
        _originalValue = _currentBug.CurrentSettingValue;
        }

    public float GetTotalDamage(List<Bug> bugList)
        {
        float damage = 0f;

        foreach(Bug bug in bugList)
            {
            // Example: a bug with damage 14 and acceptable values {3, 7} adds 14 unless its
            // current value is 3 or 7.
            damage += bug.AcceptableFixValues.Contains(bug.CurrentSettingValue) ? 0f : bug.Damage;
            }

        return damage;
        }

    public void SubmitBugFix()
        {
        if (_currentBug != null)
            {
            // After removal, GetCurrentBug promotes the next bug, if any, and caches its original
            // value.
            ActiveBugs.Remove(_currentBug);
            ClosedBugs.Add(_currentBug);
            _currentBug = null;
            GetCurrentBug();
            }
        }

    public void IgnoreBug()
        {
        Debug.Log("Ignored bug");
        // Needs a current bug. The reset bug goes to the back of the queue, so the next bug
        // becomes current unless this is the only one.
        ActiveBugs.Remove(_currentBug);
        _currentBug.CurrentSettingValue = _originalValue;
        _currentBug.Ignore = false;
        ActiveBugs.Add(_currentBug);
        }

    /// <summary>
    /// Returns the current bug that has been cached
    /// </summary>
    /// <returns></returns>
    public Bug GetCurrentBug()
        {
        if (ActiveBugs.Count > 0 && ActiveBugs[0] != _currentBug)
            UpdateActiveBug();

        return _currentBug;
        }

    public void MoveBugsToBuild()
        {
        foreach(Bug bug in ClosedBugs)
            {
            BugFixesInNewBuild.Add(bug);
            }
        // Cleared after copying, so each closed bug is built once.
        ClosedBugs.Clear();
        }

    public void ResolveBugsInBuild()
        {
        foreach(Bug bug in BugFixesInNewBuild)
            {
            ResolveBug(bug);
            }
        BugFixesInNewBuild.Clear();
        }

    public void ResolveBug(Bug bug)
        {
        ThingManager.Instance.AdjustTrait(bug.Type, bug.Trait, bug.CurrentSettingValue);

        if(bug.AcceptableFixValues.Contains(bug.CurrentSettingValue))
            {
            CompletedBugs.Add(bug);

            Bug newBug = new Bug(bug);
            BugCreator.Instance.AddBugToPool(newBug);
            }
        else
            {
            IncomingBugs.Add(bug);
            }
        }

    public void InitiateBuild()
        {
        if (ClosedBugs.Count > 0)
            MoveBugsToBuild();
        }
    }
