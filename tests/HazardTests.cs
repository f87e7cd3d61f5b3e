/*
 * Tests hazards with the player acting alone: the dragon's timed entrance, roar, fire and kill
 * plane, and the O and P keys. Those keys show a crash or death screen, play a sound, destroy
 * dropped things and send the player back to spawn.
 */
using UnityEngine;
using Xunit;

public class HazardTests : GameTest
{
    Transform _player;
    SpriteRenderer _screen;

    void LoadAlone()
    {
        // Passing null explicitly picks the base LoadAlone(pad) overload; a bare LoadAlone() call
        // here would resolve to this method and recurse.
        _player = LoadAlone(null).transform;
        _screen = Find<SpriteRenderer>("CrashScreen");
    }

    void AssertAtSpawn()
    {
        // Spawn is x -3 checked to 2 decimal places and y -3.5 checked to 1 decimal place.
        Assert.Equal(-3, _player.position.x, 2);
        Assert.Equal(-3.5f, _player.position.y, 1);
    }

    [Fact]
    public void DragonEntersFiresKillsAndComesAgain()
    {
        LoadAlone();
        var dragon = Find<DargonAnimatorHelper>();
        var killPlane = dragon.GetComponentInChildren<BoxCollider2D>();
        // Timeline expected here: Enter is triggered by 10.1 s, the roar sounds by 10.6 s, fire
        // starts by 12.1 s, and the kill plane turns on between 13.4 s and 13.6 s.
        Run(10.1f);
        Assert.Equal("Enter", dragon.DargonAnimator.lastTrigger);
        Run(0.5f);
        Assert.Contains("sound: Sounds/dragon_roar", Output.ToString());
        Assert.False(dragon.FireParticles.isPlaying);
        Run(1.5f);
        Assert.True(dragon.FireParticles.isPlaying);
        Assert.Contains("sound: Sounds/fire", Output.ToString());
        Assert.False(killPlane.enabled);
        Run(1.3f);
        Assert.False(killPlane.enabled);
        Run(0.2f);
        Assert.True(killPlane.enabled);
        Assert.Equal("death_screen", _screen.sprite.name);

        // The player is moved to x 3 first, so the later spawn check shows a real move back.
        _player.position = new Vector3(3, -3.5f, 0);
        Run(1.6f);
        AssertAtSpawn();
        Assert.Null(_screen.sprite);
        Assert.False(killPlane.enabled);
        Assert.False(dragon.FireParticles.isPlaying);
        Assert.Equal("Hide", dragon.DargonAnimator.lastTrigger);
        // After Hide, another 10 s brings a fresh Enter.
        Run(10);
        Assert.Equal("Enter", dragon.DargonAnimator.lastTrigger);
    }

    [Fact]
    public void ACrashHoldsTheDragonBackResetsInARowLeadToOneEntranceAndAResetEndsAPendingFire()
    {
        LoadAlone();
        var dragon = Find<DargonAnimatorHelper>();
        // A crash at 9.5 s holds the entrance back: there is no trigger at 10.5 s, and Enter only
        // comes 11.7 s after the P reset.
        Run(9.5f);
        Tap(KeyCode.O);
        Run(0.5f);
        Assert.Null(dragon.DargonAnimator.lastTrigger);
        Tap(KeyCode.P);
        Run(11.7f);
        Assert.Equal("Enter", dragon.DargonAnimator.lastTrigger);
        // A reset right after the entrance leaves a single roar line, no fire sound and the kill
        // plane off.
        Tap(KeyCode.P);
        Run(3);
        Assert.Equal(1, Count("sound: Sounds/dragon_roar"));
        Assert.DoesNotContain("sound: Sounds/fire", Output.ToString());
        Assert.False(dragon.FireParticles.isPlaying);
        Assert.False(dragon.GetComponentInChildren<BoxCollider2D>().enabled);
    }

    [Theory]
    [InlineData(KeyCode.O, "crash_screen", "sound: Sounds/crash")]
    [InlineData(KeyCode.P, "death_screen", "sound: Sounds/die")]
    public void CrashAndDieKeysClearThingsAndPutThePlayerBack(KeyCode key, string sprite, string sound)
    {
        LoadAlone();
        Engine.Step();
        var manager = Find<ThingManager>();
        manager.DropThing(EThingType.Sheep);
        var sheep = manager.Things[0];
        _player.position = new Vector3(2, -3.5f, 0);
        Tap(key);
        Assert.Equal(sprite, _screen.sprite.name);
        Assert.Contains(sound, Output.ToString());
        // Unity's overloaded == reports a destroyed object as null while the reference is still
        // held; Assert.Null would not use that overload.
        Assert.True(sheep == null);
        Assert.Empty(manager.Things);
        Run(1.5f);
        Assert.Null(_screen.sprite);
        AssertAtSpawn();
    }
}
