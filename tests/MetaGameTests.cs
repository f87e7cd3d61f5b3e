/*
 * Tests the bug-triage meta game. The panel shows the current bug, the arrow keys change its
 * value, toggle Ignore and submit it, and builds then complete right entries or cost damage for
 * wrong ones. The tests also cover the release timer, which ends the game with a score, reviews
 * and a restart on Space, and the speech line, which types out with talk sounds.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MetaGameTests : GameTest
{
    BugQueueManager _queue;
    BugInterfaceController _interface;

    /// <summary>
    /// ReleaseDuration is set after Load; the default of 60 keeps the release out of the way, and
    /// the timeout test passes 4.
    /// </summary>
    void LoadGame(float release = 60)
    {
        Load();
        _queue = Find<BugQueueManager>();
        _interface = Find<BugInterfaceController>();
        // Kept in a field so that later checks can use Unity's == null to see this instance
        // destroyed by a restart.
        _interface.ReleaseDuration = release;
    }

    static string Text(string name) => Find<TextMeshProUGUI>(name).text;

    [Fact]
    public void PanelShowsTheCurrentBugAndTheArrowsWorkIt()
    {
        LoadGame();
        Run(3.1f);
        var bug = _queue.GetCurrentBug();
        // The label is the type alone for the Create trait and "Type Trait" otherwise, for example
        // "Sheep Size".
        string name = bug.Type + (bug.Trait != EThingTrait.Create ? " " + bug.Trait : "");
        Assert.Equal(name, Text("BugLabel"));
        Assert.Equal($"Risk Level: {bug.RiskLevel}", Text("BugRisk"));
        Assert.Equal(bug.CurrentSettingValue, Find<Slider>("BugValue").value);
        // The swatch colour is ColorShift evaluated at RiskLevel / 5, for example 0.6 for risk 3.
        Assert.Equal(_interface.BugUIHandler.ColorShift.Evaluate(bug.RiskLevel / 5f).ToString(), Find<Image>("BugColor").color.ToString());
        Run(2.5f);
        Assert.Contains(name, Text("Speech"));

        int value = bug.CurrentSettingValue;
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.RightArrow);
        // The value stops at 1: from 2, Left gives 1, Left stays 1 and Right gives 2, which is
        // Max(1, 0) + 1; from 7 the result is 5 + 1 = 6.
        Assert.Equal(System.Math.Max(1, value - 2) + 1, bug.CurrentSettingValue);
        Tap(KeyCode.UpArrow);
        Assert.True(bug.Ignore);
        Assert.True(Find<Toggle>("IgnoreToggle").isOn);
        Run(0.5f);
        // An ignored bug still counts toward the pending total.
        Assert.Equal("Pending Bugs: 1", Text("PendingBugs"));

        // Submitting an ignored bug moves it to the end of ActiveBugs, puts back its starting
        // value, clears Ignore and closes nothing.
        Tap(KeyCode.DownArrow);
        Assert.Equal(bug, _queue.ActiveBugs.Last());
        Assert.Equal(value, bug.CurrentSettingValue);
        Assert.False(bug.Ignore);
        Assert.NotEqual(bug, _queue.GetCurrentBug());
        Assert.Empty(_queue.ClosedBugs);

        // The next submit brings it back as current; changes made on it while it is ignored are
        // undone again on submit.
        Tap(KeyCode.DownArrow);
        Assert.Equal(bug, _queue.GetCurrentBug());
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.DownArrow);
        Assert.Equal(value, bug.CurrentSettingValue);
    }

    [Fact]
    public void BuildCompletesRightFixesAndChargesWrongOnes()
    {
        LoadGame();
        Run(3.1f);
        var right = _queue.GetCurrentBug();
        // The Size trait and a single acceptable value equal to the current one make this a right
        // submission. The dropped thing is added to Things so that the build has something to
        // scale.
        right.Trait = EThingTrait.Size;
        right.AcceptableFixValues = new List<int> { right.CurrentSettingValue };
        var thing = ThingManager.Instance.ThingDropper.DropThing(right.Type);
        ThingManager.Instance.Things.Add(thing);
        Tap(KeyCode.DownArrow);
        Assert.Equal("1 Fix(es) Being Applied", Text("BugFixStatus"));
        Run(1);
        // One second into the build, progress is expected between 30 and 70.
        Assert.InRange(Find<Slider>("BugFixProgress").value, 30, 70);
        Run(1.6f);
        Assert.Contains(right, _queue.CompletedBugs);
        // A completed bug leaves a separate copy in BugPool with the same type, the Size trait and
        // the same acceptable values.
        Assert.Contains(BugCreator.Instance.BugPool, b => b != right && b.Type == right.Type && b.Trait == EThingTrait.Size
            && b.AcceptableFixValues.SequenceEqual(right.AcceptableFixValues));
        Assert.Equal("Waiting for new build!", Text("BugFixStatus"));
        // The new scale is Lerp(0.25, 1.5, InverseLerp(1, 10, value)); for value 5, t is 4/9 and
        // the scale is about 0.806.
        Assert.Equal(Mathf.Lerp(0.25f, 1.5f, Mathf.InverseLerp(1, 10, right.CurrentSettingValue)), thing.transform.localScale.x, 3);
        // A right build costs no damage, so the bar stays at 100.
        Assert.Equal(100, _interface.DamageBar.Slider.value);

        Run(0.6f);
        var wrong = _queue.GetCurrentBug();
        // The only acceptable value always differs from the current one: 2 when the current value
        // is 1, otherwise 1.
        wrong.AcceptableFixValues = new List<int> { wrong.CurrentSettingValue == 1 ? 2 : 1 };
        wrong.Damage = 15;
        Tap(KeyCode.DownArrow);
        Run(3.2f);
        // The wrong bug goes back to IncomingBugs, and the bar drops by its Damage of 15, to 85.
        Assert.Contains(wrong, _queue.IncomingBugs);
        Assert.Equal(85, _interface.DamageBar.Slider.value);
    }

    [Fact]
    public void TimeOutShipsTheGameAndAKeyRestarts()
    {
        LoadGame(release: 4);
        // With a 4 s release and no critical bugs, the score is 250000, the three review texts
        // differ, the TV is hidden and the player's inputs are off.
        Run(4.2f);
        Assert.StartsWith("The Legend of", Text("ReleaseStatus"));
        Assert.EndsWith("was released with 0 critical bugs", Text("ReleaseStatus"));
        Assert.Equal("Score: 250000", Text("FinalScore"));
        var reviews = Engine.Live().Where(g => g.name == "Review").Select(g => g.GetComponent<TextMeshProUGUI>().text).ToList();
        Assert.Equal(3, reviews.Distinct().Count());
        Assert.All(reviews, r => Assert.Contains(":\n \"", r));
        Assert.False(_interface.TVObject.activeSelf);
        Assert.True(_interface.GameOverScreeen.activeSelf);
        Assert.False(Find<MotionController>("Player").AllowInputs);

        // The first Space, pressed straight away, leaves the controller alive; after 1.5 s a
        // second Space destroys it and a new controller shows the TV again.
        Tap(KeyCode.Space);
        Assert.True(_interface != null);
        Run(1.5f);
        Tap(KeyCode.Space);
        Assert.True(_interface == null);
        Assert.True(Find<BugInterfaceController>().TVObject.activeSelf);
    }

    [Fact]
    public void NoDamageLeftIsUnshippable()
    {
        LoadGame();
        Run(0.1f);
        // Emptying the damage bar is enough for the next step to show the unshippable status and a
        // score of -200000.
        _interface.DamageBar.Slider.value = 0;
        Engine.Step();
        Assert.Equal("UNSHIPPABLE GARBAGE!!", Text("ReleaseStatus"));
        Assert.Equal("Score: -200000", Text("FinalScore"));
    }

    [Fact]
    public void SpeechTypesOutWithTalkSoundsAndANewLineReplacesTheOld()
    {
        LoadGame();
        Run(0.5f);
        Assert.StartsWith("Not", Text("Speech"));
        // Clearing the buffer drops earlier sounds, so only talk sounds caused by H are counted.
        Output.GetStringBuilder().Clear();
        Tap(KeyCode.H);
        // Right after the tap only the first letter is shown and the animator gets Talking; after
        // 1 s there are 15 to 30 characters.
        Assert.Equal("T", Text("Speech"));
        Assert.Equal("Talking", Find<Animator>("MetaGamePlayer").lastTrigger);
        Run(1);
        Assert.InRange(Text("Speech").Length, 15, 30);
        Run(1.4f);
        Assert.Equal("This is a thing to say! I'm the one saying it!", Text("Speech"));
        // The line ends with 8 to 10 talk sounds rather than one per letter, and the animator
        // returns to Idle.
        Assert.InRange(Output.ToString().Split('\n').Count(l => l.StartsWith("sound: Sounds/talk_")), 8, 10);
        Assert.Equal("Idle", Find<Animator>("MetaGamePlayer").lastTrigger);
    }
}
