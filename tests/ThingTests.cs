/*
 * Exercises the thing manager on its own: drop timing set by the Speed trait, cleanup once things
 * expire, sheep trait changes reaching both existing and later sheep while flowers stay unchanged,
 * and the keyboard debug shortcuts. Each test begins with a quiet load that caches the manager and
 * steps the engine once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ThingTests : GameTest
{
    ThingManager _manager;

    /// <summary>
    /// Shared setup; the single engine step runs the freshly loaded objects once before any test
    /// calls the manager.
    /// </summary>
    void LoadQuiet()
    {
        LoadAlone();
        _manager = Find<ThingManager>();
        Engine.Step();
    }

    [Fact]
    public void SpeedSetsTheDropIntervalAndThingsAreCleanedUp()
    {
        LoadQuiet();
        _manager.AdjustTrait(EThingType.Sheep, EThingTrait.Speed, 5);
        _manager.AdjustTrait(EThingType.Flower, EThingTrait.Speed, 5);
        var sheep = _manager.Things.OfType<SheepThing>().Single();
        var flower = _manager.Things.OfType<FlowerThing>().Single();
        // Raising Speed leaves exactly one sheep, above y 5, and one flower, at y -4, which the
        // later checks track.
        Assert.True(sheep.transform.position.y > 5);
        Assert.Equal(-4f, flower.transform.position.y);
        // After 3.1 s there is still one sheep, but after 5.1 s there are two, so the drop
        // interval lies between those times; the flower rises from -4 to about -3.6.
        Run(3.1f);
        Assert.Single(_manager.Things.OfType<SheepThing>());
        Assert.Equal(-3.6f, flower.transform.position.y, 1);
        Run(2);
        Assert.Equal(2, _manager.Things.OfType<SheepThing>().Count());
        // Five more seconds outlast both original things, and their removal leaves a DestroyFX
        // clone behind.
        Run(5);
        Assert.True(sheep == null);
        Assert.True(flower == null);
        Assert.NotNull(Find<DestroyOnTimer>("DestroyFX(Clone)"));
        // The emptiness checks follow a 0.1 s run and cover both the manager's list and every live
        // object.
        _manager.ClearAllThings();
        Run(0.1f);
        Assert.Empty(_manager.Things);
        Assert.DoesNotContain(Engine.Live(), g => g.GetComponent<Thing>() != null);
    }

    [Fact]
    public void TraitChangesReachThingsNowAndLater()
    {
        LoadQuiet();
        _manager.DropThing(EThingType.Sheep);
        _manager.DropThing(EThingType.Flower);
        _manager.AdjustTrait(EThingType.Sheep, EThingTrait.Size, 10);
        _manager.AdjustTrait(EThingType.Sheep, EThingTrait.Color, 10);
        _manager.AdjustTrait(EThingType.Sheep, EThingTrait.Eyes, 2);
        _manager.AdjustTrait(EThingType.Sheep, EThingTrait.Legs, 3);
        // This sheep is dropped after the trait changes, so the loop checks both sheep for scale
        // 1.5, black colour, 2 eyes and 3 legs.
        _manager.DropThing(EThingType.Sheep);
        Run(0.6f);
        foreach (var sheep in _manager.Things.OfType<SheepThing>())
        {
            Assert.Equal(1.5f, sheep.transform.localScale.x, 3);
            Assert.Equal(Color.black.ToString(), sheep.GetComponent<SpriteRenderer>().color.ToString());
            Assert.Equal(2, sheep.Eyes.Count);
            Assert.Equal(3, sheep.Legs.Count);
        }
        // Sheep traits leave the flower at scale 1 with no eyes.
        var flower = _manager.Things.OfType<FlowerThing>().Single();
        Assert.Equal(1, flower.transform.localScale.x);
        Assert.Empty(flower.Eyes);
    }

    [Fact]
    public void DebugKeysDropClearAndChangeSheep()
    {
        LoadQuiet();
        Tap(KeyCode.Space);
        var sheep = _manager.Things.OfType<SheepThing>().Single();
        Tap(KeyCode.LeftArrow);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.RightArrow);
        Run(0.6f);
        Assert.InRange(sheep.Eyes.Count, 1, 3);
        Assert.InRange(sheep.Legs.Count, 1, 4);
        Assert.NotEqual(1, sheep.transform.localScale.x);
        Assert.NotEqual(Color.white.ToString(), sheep.GetComponent<SpriteRenderer>().color.ToString());
        // Backspace empties the list and destroys the sheep without any time being run.
        Tap(KeyCode.Backspace);
        Assert.Empty(_manager.Things);
        Assert.True(sheep == null);
    }
}
