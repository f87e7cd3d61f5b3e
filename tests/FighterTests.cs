/*
 * Drives the game scene with simulated keys and a pad, steps the engine and checks the player's
 * and rival's positions, velocities, states, eye sprites and the lines printed to Output, such as
 * "sound: ..." and "rumble: ...". Each test first loads a scene, then times its input between
 * calls to Engine.Step, Run or Hold, and asserts at fixed moments. The two fields are shared by
 * the helpers: the parameterless LoadAlone sets both, and EyesX, EyesSprite and Peak read _player,
 * so they work only after _player is assigned. Peak assumes 60 engine steps per second.
 */
using System;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

public class FighterTests : GameTest
{
    MotionController _player;
    /// <summary>
    /// Set only by the parameterless LoadAlone; tests that load the scene another way fetch the
    /// Rigidbody2D themselves.
    /// </summary>
    Rigidbody2D _body;

    /// <summary>The scene with the player alone: the rival and the meta game's things are switched off (see GameTest), and Space only jumps.</summary>
    void LoadAlone()
    {
        _player = LoadAlone(null);
        Find<ThingManager>().Debug = false;
        _body = _player.GetComponent<Rigidbody2D>();
        // Half a second passes before any input, so values read straight after loading, such as
        // the jump test's ground height, come from this settled scene.
        Run(0.5f);
    }

    float EyesX => _player.EyeController.transform.localPosition.x;
    string EyesSprite => _player.EyeController.Eyes.sprite?.name;

    [Fact]
    public void RunsFacesAndCrouches()
    {
        LoadAlone();
        Hold(KeyCode.D, 0.5f);
        Assert.True(_player.transform.position.x > -1.5f);
        Assert.False(_player.Renderer.flipX);
        Assert.Equal(0.1f, EyesX, 2);
        Assert.True(_body.velocity.x > 5);
        Run(1);
        // With no key held for a second, the run speed has to have fallen all the way to 0.
        Assert.Equal(0, _body.velocity.x, 2);
        Hold(KeyCode.A, 0.2f);
        Assert.True(_player.Renderer.flipX);
        Assert.Equal(-0.1f, EyesX, 2);
        var seen = new System.Collections.Generic.HashSet<string>();
        // 180 steps is three seconds at 60 steps a second, which has to be long enough for a
        // blink; the sorted set must hold exactly the blinking and normal sprites and no other.
        for (int i = 0; i < 180; i++)
        {
            Engine.Step();
            seen.Add(EyesSprite);
        }
        Assert.Equal(new[] { "eyes_blinking", "eyes_normal" }, seen.OrderBy(n => n));

        Input.Press(KeyCode.S);
        Run(0.2f);
        Assert.Equal("eyes_crouching", EyesSprite);
        Input.Release(KeyCode.S);
        Run(0.05f);
        Assert.NotEqual("eyes_crouching", EyesSprite);
    }

    [Fact]
    public void AJumpKeepsTheRunSpeedJumpsOnlyFromTheGroundAndAShortPressHops()
    {
        LoadAlone();
        float ground = _player.transform.position.y;
        Input.Press(KeyCode.A);
        Run(0.2f);
        float runSpeed = _body.velocity.x;
        Input.Release(KeyCode.A);
        Input.Press(KeyCode.Space);
        // A single step after pressing Space already has to give the upward speed, and because A
        // was released in the same frame, x must still be the run speed.
        Engine.Step();
        Assert.True(_body.velocity.y > 5);
        Assert.Equal(runSpeed, _body.velocity.x, 1);
        float full = Peak(0.8f);
        Assert.Equal("Land", _player.Animator.lastTrigger);
        Input.Release(KeyCode.Space);
        Run(0.5f);

        // A tap of 0.05 s counts as a short press: one step later the upward speed must be 5, and
        // the hop's height above the ground must be under half the full jump's.
        Hold(KeyCode.Space, 0.05f);
        Engine.Step();
        Assert.Equal(5, _body.velocity.y, 1);
        float hop = Peak(0.8f);
        Assert.True(hop - ground < (full - ground) / 2);

        // The second press comes 0.1 s after a hop, while the player is still in the air, so it
        // must not start a new jump and the upward speed stays under 5.
        Hold(KeyCode.Space, 0.05f);
        Run(0.1f);
        Input.Press(KeyCode.Space);
        Engine.Step();
        Assert.True(_body.velocity.y < 5);
    }

    float Peak(float seconds)
    {
        float peak = float.MinValue;
        // seconds * 60 steps, so Peak(0.8f) runs 48 steps and returns the highest y seen during
        // them.
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Step();
            peak = Math.Max(peak, _player.transform.position.y);
        }
        return peak;
    }

    [Fact]
    public void DashesThenCoolsDownAndADiveShakesTheCamera()
    {
        LoadAlone();
        Input.Press(KeyCode.F);
        Run(0.1f);
        Input.Release(KeyCode.F);
        Assert.Equal(EPlayerState.Dashing, State(_player));
        Assert.Equal("Dash", _player.Animator.lastTrigger);
        Assert.Equal("eyes_dashing", EyesSprite);
        Assert.True(_player.DashTrail.TrailEnabled);
        // Math.Abs because the test never sets which way the player faces; the dash speed must be
        // 18 in either direction.
        Assert.Equal(18, Math.Abs(_body.velocity.x), 1);
        Run(0.2f);
        Assert.Equal(EPlayerState.DashCooldown, State(_player));
        Assert.False(_player.DashTrail.TrailEnabled);
        Run(0.5f);
        Assert.Equal(EPlayerState.Neutral, State(_player));

        var camera = Find<Camera>().transform;
        Input.Press(KeyCode.Space);
        // Jump, then crouch and dash in the air; the shake is measured as the camera's largest
        // distance from its rest point (0, 0, -10), to which it must return within half a second.
        Run(0.3f);
        Input.Press(KeyCode.S);
        Tap(KeyCode.F);
        float shake = 0;
        for (int i = 0; i < 20; i++)
        {
            Engine.Step();
            shake = Math.Max(shake, Vector3.Distance(camera.position, new Vector3(0, 0, -10)));
        }
        Assert.Contains("sound: Sounds/hard_land", Output.ToString());
        Assert.True(shake > 0);
        Run(0.5f);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);
    }

    [Fact]
    public void DashIntoAThingBumpsItAway()
    {
        LoadAlone();
        var sheep = Find<ThingManager>().ThingDropper.DropThing(EThingType.Sheep);
        // Rotation is reset so the sheep starts upright; after the dash it must end more than one
        // unit left of where it was placed.
        sheep.transform.position = new Vector3(-4.5f, -3.6f, 0);
        sheep.transform.rotation = Quaternion.identity;
        Run(0.2f);
        Tap(KeyCode.F);
        Run(0.2f);
        Assert.Contains("sound: Sounds/bump", Output.ToString());
        Assert.NotNull(Find<HitEffect>("BumpFX(Clone)"));
        Assert.True(sheep.transform.position.x < -5.5f);
    }

    [Fact]
    public void ADeathOnTheSpikeKnocksTheRivalAwayThenStunsThenFrees()
    {
        Load();
        _player = Find<MotionController>("Player");
        var rival = Find<MotionController>("Rival");
        var body = rival.GetComponent<Rigidbody2D>();
        rival.IsAI = false;
        Run(0.5f);
        // Return starts the round; the spike test shows this sets health to 3 and hides the menu,
        // and its name says spikes only hurt after the round starts.
        Tap(KeyCode.Return);
        _player.PlayerController.Health = 1;
        _player.transform.position = new Vector3(-5.5f, -3.5f, 0);
        rival.transform.position = new Vector3(-4, -3.5f, 0);
        Input.Press(KeyCode.A);
        // At most 60 steps, about one second, so the test cannot loop forever if the player never
        // dies.
        for (int i = 0; i < 60 && State(_player) != EPlayerState.Dead; i++) Engine.Step();
        Input.Release(KeyCode.A);
        Run(0.05f);
        Assert.Equal(EPlayerState.Dead, State(_player));
        Assert.Equal(EPlayerState.Bumped, State(rival));
        Assert.True(body.velocity.x > 5);
        Assert.Equal("eyes_bumped", rival.EyeController.Eyes.sprite.name);
        Run(0.3f);
        Assert.Equal(EPlayerState.Stunned, State(rival));
        Assert.Equal("eyes_stunned", rival.EyeController.Eyes.sprite.name);
        Assert.True(rival.StunnedFX.isPlaying);
        Hold(KeyCode.LeftArrow, 0.2f);
        // With IsAI off, the arrow keys steer the rival; while stunned, holding left must only
        // reach a speed between 2.5 and 3.
        Assert.InRange(body.velocity.x, -3, -2.5f);
        Run(1);
        Assert.Equal(EPlayerState.Neutral, State(rival));
    }

    [Fact]
    public void SpikesHurtAfterRoundStartAndZeroHealthKills()
    {
        LoadAlone();
        var fighter = _player.PlayerController;
        Tap(KeyCode.Return);
        Assert.Equal(3, fighter.Health);
        Assert.Equal(0, Find<CanvasGroup>("Menu").alpha);
        // Each pass puts the player on the spike and waits 0.6 s, long enough for exactly one hit,
        // so health goes 2, 1, 0.
        for (int touch = 2; touch >= 0; touch--)
        {
            _player.transform.position = new Vector3(-6.5f, -2.5f, 0);
            Run(0.6f);
            Assert.Equal(touch, fighter.Health);
        }
        Assert.Equal(EPlayerState.Dead, State(_player));
        Assert.NotNull(Find<ParticleSystem>("DeathEffect(Clone)"));
        Assert.Equal("death_screen", Find<SpriteRenderer>("CrashScreen").sprite.name);
        Assert.Equal(1, Find<CanvasGroup>("Menu").alpha);
    }

    [Fact]
    public void RivalMovesAndActsOnItsOwn()
    {
        Load();
        var rival = Find<MotionController>("Rival");
        Run(4);
        Assert.True(rival.transform.position.x < 3);
        Assert.Matches("sound: Sounds/(jump|dash)", Output.ToString());
    }

    [Fact]
    public void PadMovesJumpsConfirmsAndRumbles()
    {
        var pad = new InputDevice("Pad");
        _player = LoadAlone(pad);
        Run(0.5f);
        // Action1 both starts the round, checked by the round_start sound, and makes the player
        // jump.
        pad.Action1.Set(1);
        Run(0.05f);
        pad.Action1.Set(0);
        Assert.True(_player.GetComponent<Rigidbody2D>().velocity.y > 0);
        Assert.Contains("sound: Sounds/round_start", Output.ToString());
        Run(1);
        pad.LeftStickX.Set(1);
        Run(0.5f);
        Assert.True(_player.transform.position.x > -1.5f);
        // The particle is sent straight to the player with the DeathBump tag, which must print a
        // rumble of 0.5.
        var particle = new GameObject("Particle") { tag = "DeathBump" };
        _player.SendMessage("OnParticleCollision", particle);
        Assert.Contains("rumble: 0.5", Output.ToString());
    }
}
