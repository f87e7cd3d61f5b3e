/*
 * Tests the title menus: the pointer skips unavailable options and wraps, Return opens a submenu
 * or starts a round, and Escape goes back. It also checks that GameEventListener only answers
 * Raise while enabled, and that a menu with no available option does nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Single throws unless exactly one option's pointer is enabled, so this also checks that only
    /// one option is pointed at.
    /// </summary>
    static string Pointed(string menu) => Find<MenuController>(menu).GetComponentsInChildren<MenuOption>().Single(o => o.Pointer.enabled).name;
    static float Alpha(string menu) => Find<CanvasGroup>(menu).alpha;

    [Fact]
    public void PointerSkipsUnavailableWrapsAndSelectsAndAHeldCancelActsOnce()
    {
        Load();
        Run(0.1f);
        Assert.Equal("Play", Pointed("Menu"));
        // Colours are compared through ToString; the unavailable Online option is drawn gray.
        Assert.Equal(Color.gray.ToString(), Find<MenuOption>("Online").OptionText.color.ToString());
        // Down from Play lands on Doors, passing over Online; a second Down wraps back to Play,
        // and Up wraps back to Doors.
        Tap(KeyCode.DownArrow);
        Assert.Equal("Doors", Pointed("Menu"));
        Run(0.3f);
        Tap(KeyCode.DownArrow);
        Assert.Equal("Play", Pointed("Menu"));
        Run(0.3f);
        Tap(KeyCode.UpArrow);
        Assert.Equal("Doors", Pointed("Menu"));
        Assert.Contains("sound: Sounds/menu_scroll", Output.ToString());

        // Choosing Doors hides the main menu (alpha 0), shows DoorMenu (alpha 1) and points at
        // Open Door.
        Tap(KeyCode.Return);
        Assert.Equal(0, Alpha("Menu"));
        Assert.Equal(1, Alpha("DoorMenu"));
        Assert.Equal("Open Door", Pointed("DoorMenu"));
        Tap(KeyCode.DownArrow);
        var doorMenu = Find<MenuController>("DoorMenu");
        // With FieldActive set, holding Escape for 0.2 s adds a single select sound, so the count
        // is 2 together with the one from Return.
        doorMenu.FieldActive = true;
        Hold(KeyCode.Escape, 0.2f);
        Engine.Step();
        Assert.Equal(2, Count("sound: Sounds/menu_select"));
        doorMenu.FieldActive = false;
        // With FieldActive cleared, Escape goes back: the main menu shows again and DoorMenu
        // hides.
        Tap(KeyCode.Escape);
        Run(0.1f);
        Assert.Equal(1, Alpha("Menu"));
        Assert.Equal(0, Alpha("DoorMenu"));

        Assert.Equal("Play", Pointed("Menu"));
        // Choosing Play plays the select and round-start sounds, starts the Bullet effect and
        // leaves the player at Health 3.
        Tap(KeyCode.Return);
        Assert.Contains("sound: Sounds/menu_select", Output.ToString());
        Assert.Contains("sound: Sounds/round_start", Output.ToString());
        Assert.True(Find<Bullet>().Effect.isPlaying);
        Assert.Equal(3, Find<PlayerController>("Player").Health);
    }

    [Fact]
    public void RaiseReachesEnabledListenersOnly()
    {
        Load();
        Engine.Step();
        var listener = Find<GameEventListener>("RoundStart Listener");
        // Raise skips a disabled listener, so no round-start sound is printed until it is enabled
        // again.
        listener.enabled = false;
        listener.Event.Raise();
        Assert.DoesNotContain("sound: Sounds/round_start", Output.ToString());
        listener.enabled = true;
        listener.Event.Raise();
        Assert.Contains("sound: Sounds/round_start", Output.ToString());
    }

    [Fact]
    public void NoAvailableOptionMovesNothingAndSelectsNothing()
    {
        Load();
        // Every option is made unavailable before the first frames run, so Down and Return play no
        // sound and the menu stays visible.
        foreach (var option in Find<MenuController>("Menu").GetComponentsInChildren<MenuOption>()) option.SetAvailable(false);
        Run(0.1f);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        Assert.DoesNotContain("sound: Sounds/menu_scroll", Output.ToString());
        Assert.DoesNotContain("sound: Sounds/menu_select", Output.ToString());
        Assert.Equal(1, Alpha("Menu"));
    }
}
