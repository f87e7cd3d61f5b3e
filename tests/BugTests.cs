using System.Collections.Generic;
using Xunit;

public class BugTests : GameTest
{
    [Fact]
    public void ChangeTypeHintsTheSideOfTheAcceptableValues()
    {
        var bug = new Bug(EThingType.Sheep, EThingTrait.Size, 5);
        Assert.Equal(Bug.ChangeType.Wrong, Hint(bug, 1, 2, 6));
        Assert.Equal(Bug.ChangeType.Higher, Hint(bug, 6, 9));
        Assert.Equal(Bug.ChangeType.Lower, Hint(bug, 1, 4));
        Assert.Equal(Bug.ChangeType.Wrong, Hint(bug, 5));
    }

    static Bug.ChangeType Hint(Bug bug, params int[] values)
    {
        bug.AcceptableFixValues = new List<int>(values);
        bug.SetChangeType();
        return Field<Bug.ChangeType>(bug, "_changeType");
    }
}
