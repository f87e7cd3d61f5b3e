/*
 * Tests fixed rules with little or no scene. These are MotionUtil's four-, six- and eight-way
 * direction snapping, key and state name lookups, bug hints and severity rolls, damage totals, and
 * sound variation order. They also check that Health clamps at zero and only a living fighter
 * dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Compares to 4 decimal places, so results such as 0.7071 match the normalised diagonal.
    /// </summary>
    static void Same(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 4);
        Assert.Equal(expected.y, actual.y, 4);
    }

    [Fact]
    public void FourWaySnapsToTheLargerAxisWithTiesToY()
    {
        // The larger axis wins: (3, -1) gives (1, 0) and (-1, -2) gives (0, -1). A tie such as (1,
        // 1) goes to y, and zero stays zero.
        Same(new Vector2(1, 0), MotionUtil.FourWayNormalized(new Vector2(3, -1)));
        Same(new Vector2(0, -1), MotionUtil.FourWayNormalized(new Vector2(-1, -2)));
        Same(new Vector2(0, 1), MotionUtil.FourWayNormalized(new Vector2(1, 1)));
        Same(Vector2.zero, MotionUtil.FourWayNormalized(Vector2.zero));
    }

    [Fact]
    public void SixWayTakesTheFacingForNoXAndEachAxisItsOwnSignOnDiagonals()
    {
        // With x 0 the facing flag sets the x sign, giving (0.7071, 0.7071). On a diagonal each
        // axis keeps its own sign, and with the third argument false the result (-1, 1) is not
        // normalised.
        Same(new Vector2(0.7071f, 0.7071f), MotionUtil.SixWayNormalized(new Vector2(0, 1), true));
        Same(new Vector2(-0.7071f, 0.7071f), MotionUtil.SixWayNormalized(new Vector2(-0.5f, 0.5f), true));
        Same(new Vector2(-1, 1), MotionUtil.SixWayNormalized(new Vector2(0, 1), false, false));
        Same(new Vector2(1, 0), MotionUtil.SixWayNormalized(new Vector2(1, 0), false));
    }

    [Fact]
    public void EightWayFlattensUpwardDiagonalsOnly()
    {
        // An upward diagonal (-0.7, 0.7) flattens to (-0.5, 1), while the downward one stays a
        // unit diagonal. (0, -0.3) snaps to (0, -1), and with the second argument false (0.7, 0.7)
        // gives (1, 1).
        Same(new Vector2(-0.5f, 1), MotionUtil.EightWayNormalized(new Vector2(-0.7f, 0.7f)));
        Same(new Vector2(0.7071f, -0.7071f), MotionUtil.EightWayNormalized(new Vector2(0.7f, -0.7f)));
        Same(new Vector2(0, -1), MotionUtil.EightWayNormalized(new Vector2(0, -0.3f)));
        Same(new Vector2(1, 1), MotionUtil.EightWayNormalized(new Vector2(0.7f, 0.7f), false));
    }

    [Fact]
    public void KeyNamesAreLoweredBeforeTheLookup()
    {
        // "SPACE" and "Quote" find their keys because the name is lowered first. "enter" has no
        // entry and throws KeyNotFoundException, and null throws NullReferenceException.
        Assert.Equal(Key.Space, KeyCodeUtil.GetKey("SPACE"));
        Assert.Equal(Key.Quote, KeyCodeUtil.GetKey("Quote"));
        Assert.Equal(KeyCode.Q, KeyCodeUtil.GetKeyCode("Q"));
        Assert.Equal(KeyCode.Quote, KeyCodeUtil.GetKeyCode("Quote"));
        Assert.Throws<KeyNotFoundException>(() => KeyCodeUtil.GetKey("enter"));
        Assert.Throws<NullReferenceException>(() => KeyCodeUtil.GetKey(null));
    }

    [Fact]
    public void StateNamesAreExact()
    {
        // This lookup is case-sensitive, unlike the key name lookup.
        Assert.Equal(EPlayerState.DashCooldown, PlayerStateReference.PlayerStateByKey["DashCooldown"]);
        Assert.Throws<KeyNotFoundException>(() => PlayerStateReference.PlayerStateByKey["dashcooldown"]);
    }

    [Fact]
    public void BugHintNamesTheSideOfEveryAcceptableValue()
    {
        Load();
        var lines = Find<BugDescriptionScripts>();
        // One line per list makes the chosen line fixed; {0} receives the bug's name.
        lines.HigherLines = new List<string> { "up {0}" };
        lines.LowerLines = new List<string> { "down {0}" };
        lines.WrongLines = new List<string> { "wrong {0}" };
        var bug = new Bug(EThingType.Sheep, EThingTrait.Size, 5);
        // The current value is 5. Values on both sides (1, 2 and 6) give the wrong line, and only
        // higher (6 and 9) gives up. Only lower (1 and 4) gives down, and 5 alone also gives the
        // wrong line. For Create the name is the type alone.
        Assert.Equal("wrong Sheep Size", Hint(bug, 1, 2, 6));
        Assert.Equal("up Sheep Size", Hint(bug, 6, 9));
        Assert.Equal("down Sheep Size", Hint(bug, 1, 4));
        Assert.Equal("wrong Sheep Size", Hint(bug, 5));
        Assert.Equal("up Flower", Hint(new Bug(EThingType.Flower, EThingTrait.Create, 1), 3));
    }

    static string Hint(Bug bug, params int[] values)
    {
        // SetChangeType has to run after the values change and before GetBugDescription, which
        // reads its result.
        bug.AcceptableFixValues = new List<int>(values);
        bug.SetChangeType();
        return bug.GetBugDescription();
    }

    [Fact]
    public void SeverityKeepsItsRanges()
    {
        var bug = new Bug(EThingType.Spike, EThingTrait.Color, 5);
        // 300 rolls check: risk 1 to 5, and damage equal to risk times 0 to 7, so at most 35.
        // Critical exactly when damage is above 18, and 6 - risk acceptable values in 1 to 10, for
        // example 4 values at risk 2.
        for (int i = 0; i < 300; i++)
        {
            bug.RandomizeBugSeverity();
            Assert.InRange(bug.RiskLevel, 1, 5);
            Assert.Equal(0, bug.Damage % bug.RiskLevel);
            Assert.InRange(bug.Damage / bug.RiskLevel, 0, 7);
            Assert.Equal(bug.Damage > 18, bug.Critical);
            Assert.Equal(6 - bug.RiskLevel, bug.AcceptableFixValues.Count);
            Assert.All(bug.AcceptableFixValues, v => Assert.InRange(v, 1, 10));
        }
    }

    [Fact]
    public void DamageCountsOnlyUnacceptableSettingsAndEmptyStepsDoNothing()
    {
        Load();
        var queue = Find<BugQueueManager>();
        var fixedBug = new Bug(EThingType.Sheep, EThingTrait.Size, 2) { Damage = 4 };
        var brokenBug = new Bug(EThingType.Sheep, EThingTrait.Legs, 3) { Damage = 6 };
        // The total of 6 is brokenBug's Damage alone, so fixedBug's 4 is not counted.
        Assert.Equal(6, queue.GetTotalDamage(new List<Bug> { fixedBug, brokenBug }));
        // Right after Load, with no step, submitting and building with nothing chosen changes no
        // list and leaves no current bug.
        queue.SubmitBugFix();
        queue.InitiateBuild();
        Assert.Empty(queue.ClosedBugs);
        Assert.Empty(queue.BugFixesInNewBuild);
        Assert.Null(queue.GetCurrentBug());
    }

    [Fact]
    public void VariationTypesPickClipsInTheirOrder()
    {
        var clips = new[] { "a", "b", "c" }.Select(n => new AudioClip { name = n }).ToList();
        // Builds a SoundInfo whose DefaultClip is named "main"; Initialize runs before Clip is
        // read.
        SoundInfo Info(SoundInfo.SoundVariationType type, List<AudioClip> variations)
        {
            var info = new SoundInfo { DefaultClip = new AudioClip { name = "main" }, DefaultVariations = variations, VariationType = type };
            info.Initialize();
            return info;
        }
        string Picks(SoundInfo info, int n) => string.Concat(Enumerable.Range(0, n).Select(_ => info.Clip.name));

        // Sequence starts at the second clip and wraps, giving b, c, a, b over four reads.
        Assert.Equal("bcab", Picks(Info(SoundInfo.SoundVariationType.Sequence, clips), 4));
        Assert.Equal("mainmain", Picks(Info(SoundInfo.SoundVariationType.None, clips), 2));
        // An empty variation list falls back to the main clip, and the type becomes None.
        var empty = Info(SoundInfo.SoundVariationType.Sequence, new List<AudioClip>());
        Assert.Equal("main", Picks(empty, 1));
        Assert.Equal(SoundInfo.SoundVariationType.None, empty.VariationType);
        // Over 40 picks with three clips, RandomExclusive never repeats a neighbour, while
        // RandomInclusive repeats at least once under the fixed seed.
        string exclusive = Picks(Info(SoundInfo.SoundVariationType.RandomExclusive, clips), 40);
        Assert.DoesNotContain(exclusive.Zip(exclusive.Skip(1)), p => p.First == p.Second);
        string inclusive = Picks(Info(SoundInfo.SoundVariationType.RandomInclusive, clips), 40);
        Assert.Contains(inclusive.Zip(inclusive.Skip(1)), p => p.First == p.Second);
    }

    [Fact]
    public void HealthStopsAtZeroAndKillsOnlyTheLiving()
    {
        Load();
        Engine.Step();
        var player = Find<PlayerController>("Player");
        var rival = Find<PlayerController>("Rival");
        // After ResetPlayer, setting Health to -5 stores 0 and makes the player Dead. The rival,
        // not reset, also clamps to 0 but does not turn Dead, so only one DeathEffect(Clone)
        // exists.
        player.ResetPlayer();
        player.Health = -5;
        Assert.Equal(0, player.Health);
        Assert.Equal(EPlayerState.Dead, State(player.MotionController));
        rival.Health = -1;
        Assert.Equal(0, rival.Health);
        Assert.NotEqual(EPlayerState.Dead, State(rival.MotionController));
        Assert.Single(Engine.Live(), g => g.name == "DeathEffect(Clone)");
    }
}
