/*
 * Tests separate game parts with the player alone: the audio manager, screen shake, smooth
 * sliders, the trap door, the penalty box and the crash handler. It also covers hit and timed
 * effects, the motion anchor, body and collision checks, and the coroutine handler. Each test
 * starts half a second into the scene, and several rely on Unity's == null to see destroyed
 * objects.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests : GameTest
{
    MotionController _player;

    void LoadAlone()
    {
        // Passing null picks the base overload instead of recursing into this method.
        _player = LoadAlone(null);
        Run(0.5f);
    }

    [Fact]
    public void SoundsLoadOnFirstPlayVaryAndEnd()
    {
        LoadAlone();
        var audio = AudioManager.Instance;
        var extra = ScriptableObject.CreateInstance<SoundScriptable>();
        extra.Key = extra.Path = "Sounds/crash";
        // The crash clip is expected to be 0.2 s long and to play at pitch 3; by 0.3 s its source
        // has been destroyed.
        audio.Play(extra, out AudioSource source, 10);
        Assert.Equal(0.2f, source.clip.length, 3);
        Assert.Equal(3, source.pitch);
        Assert.True(source.isPlaying);
        Run(0.3f);
        Assert.True(source == null);

        // Single also checks that there is exactly one bgm source; Stop followed by one step
        // destroys it.
        var music = audio.GetComponentsInChildren<AudioSource>().Single(s => s.clip.name == "Sounds/bgm");
        audio.Stop(music);
        Engine.Step();
        Assert.True(music == null);

        var talk = Find<MetaGamePlayerController>().TalkSound;
        string last = null;
        // Ten plays in a row of TalkSound never repeat the clip that was just played.
        for (int i = 0; i < 10; i++)
        {
            audio.Play(talk, out AudioSource played);
            Assert.NotEqual(last, played.clip.name);
            last = played.clip.name;
        }

        // A path with no clip prints no sound line.
        extra.Key = extra.Path = "Sounds/missing";
        audio.Play(extra);
        Run(0.1f);
        Assert.DoesNotContain("sound: Sounds/missing", Output.ToString());
    }

    [Fact]
    public void ScreenShakeShakesThenRests()
    {
        LoadAlone();
        var camera = Find<Camera>().transform;
        // One step after SetShake(0.5, 0.3) the camera is off (0, 0, -10), and 0.4 s later it is
        // back there exactly.
        ScreenShake.Instance.SetShake(0.5f, 0.3f);
        Engine.Step();
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        Run(0.4f);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);
    }

    [Fact]
    public void SliderMovesOverItsDurationClampsAndRecolours()
    {
        LoadAlone();
        var bar = Find<SliderControl>("DamageBar");
        int done = 0;
        // The value moves over the 1 s given: at 0.5 s it is strictly between 50 and 100, and by
        // 1.1 s it is exactly 50 with the callback run once.
        bar.SmoothSetValue(1, 50, () => done++);
        Run(0.5f);
        Assert.InRange(bar.Slider.value, 51, 99);
        Assert.Equal(0, done);
        Run(0.6f);
        Assert.Equal(50, bar.Slider.value);
        Assert.Equal(1, done);
        // The bar colour is ColorShift at 0.5 once the value is 50.
        Assert.Equal(bar.ColorShift.Evaluate(0.5f).ToString(), bar.ImageToColorShift.color.ToString());
        // A target of -20 ends at 0, not below.
        bar.SmoothSetValue(0.1f, -20);
        Run(0.2f);
        Assert.Equal(0, bar.Slider.value);
    }

    [Fact]
    public void TrapDoorOpensOnceAndCloses()
    {
        LoadAlone();
        var collider = _player.GetComponent<Collider2D>();
        var door = Find<Animator>("TrapDoor");
        // Down and Return open the door menu; the next Return opens the trap door and makes the
        // player's collider a trigger.
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        Run(0.1f);
        Tap(KeyCode.Return);
        Assert.True(collider.isTrigger);
        Assert.Equal("Open", door.lastTrigger);
        Run(0.1f);
        // A further Return while the door is open plays no second open sound; Down then Return
        // closes it, with one close sound.
        Tap(KeyCode.Return);
        Assert.Equal(1, Count("sound: Sounds/door_open"));
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Return);
        Assert.False(collider.isTrigger);
        Assert.Equal("Close", door.lastTrigger);
        Assert.Equal(1, Count("sound: Sounds/door_close"));
    }

    [Fact]
    public void EnteringThePenaltyBoxIsNoDeathAndLeavingItFreesTheFighter()
    {
        LoadAlone();
        // In Standby with inputs off, standing at x -8 plays neither the whistle nor the death
        // sound; moving to x -3 plays the whistle, returns the player to Neutral and turns inputs
        // back on.
        _player.ChangeStates(EPlayerState.Standby);
        _player.AllowInputs = false;
        _player.transform.position = new Vector3(-8, -3.5f, 0);
        Run(0.1f);
        Assert.DoesNotContain("sound: Sounds/whistle", Output.ToString());
        Assert.DoesNotContain("sound: Sounds/die", Output.ToString());
        _player.transform.position = new Vector3(-3, -3.5f, 0);
        Run(0.1f);
        Assert.Contains("sound: Sounds/whistle", Output.ToString());
        Assert.Equal(EPlayerState.Neutral, State(_player));
        Assert.True(_player.AllowInputs);
    }

    [Fact]
    public void ExceptionQuitsOnlyWithCrashOnException()
    {
        LoadAlone();
        // SendMessage passes null to OnParticleCollision, which throws NullReferenceException; the
        // handler prints it and asks to quit only while CrashOnException is set.
        _player.SendMessage("OnParticleCollision", null);
        Assert.Contains("exception: NullReferenceException", Output.ToString());
        Assert.False(Engine.QuitRequested);
        CrashHandler.CrashOnException = true;
        try
        {
            _player.SendMessage("OnParticleCollision", null);
            Assert.True(Engine.QuitRequested);
        }
        finally { CrashHandler.CrashOnException = false; }
    }

    [Fact]
    public void HitEffectRollsWholeDegrees()
    {
        LoadAlone();
        // Five new BumpFX instances each get a z roll in whole degrees, and at least two of the
        // rolls differ.
        var rolls = Enumerable.Range(0, 5).Select(_ => Object.Instantiate(_player.BumpFX).GetComponent<HitEffect>().CrossTransform.localEulerAngles.z).ToList();
        Assert.All(rolls, z => Assert.Equal(System.Math.Round(z), z, 2));
        Assert.True(rolls.Distinct().Count() > 1);
    }

    [Fact]
    public void DestroyOnTimerDestroysAfterItsTime()
    {
        LoadAlone();
        var effect = Object.Instantiate(_player.CollisionFX);
        // CollisionFX is expected to outlive 0.25 s and be gone by 0.35 s.
        Run(0.25f);
        Assert.True(effect != null);
        Run(0.1f);
        Assert.True(effect == null);
    }

    [Fact]
    public void MotionAnchorPullsItsBodyBackOnceAStepAndMovesItWithAShareOfTheAnchor()
    {
        LoadAlone();
        var anchor = Find<MotionAnchor>();
        var body = anchor.MyRigidbody;
        body.velocity = Vector2.zero;
        body.position = new Vector2(3, anchor.Anchor.position.y);
        for (int i = 0; i < 12; i++)
        {
            // The largest pull in one step is AnchorForce * distance / Radius * fixedDeltaTime;
            // for example force 10, distance 3, radius 6 and a step of 0.02 give 0.1. It is taken
            // before the step, and 1.01 allows for float error.
            float pull = anchor.AnchorForce * Vector3.Distance(body.position, anchor.Anchor.position) / anchor.Radius * Time.fixedDeltaTime;
            float before = body.velocity.x;
            Engine.Step();
            // Each step may only slow the body toward the anchor by at most that pull, never speed
            // it away.
            Assert.InRange(body.velocity.x - before, -pull * 1.01f, 0);
        }
        Assert.True(body.velocity.x < 0);
        // With MoveFree the body keeps zero velocity and follows 9% to 11% of the anchor's own
        // move.
        anchor.MoveFree = true;
        body.velocity = Vector2.zero;
        float start = body.position.x, anchorStart = anchor.Anchor.position.x;
        Hold(KeyCode.D, 1);
        float anchorMoved = anchor.Anchor.position.x - anchorStart;
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.InRange(body.position.x - start, 0.09f * anchorMoved, 0.11f * anchorMoved);
    }

    [Fact]
    public void BodyCheckFindsAFighterAhead()
    {
        Load();
        Engine.Step();
        var check = Find<BodyCheck>("Player");
        var rival = Find<Transform>("Rival");
        // A rival at x -1.8 is found ahead; at x 4 it is not.
        rival.position = new Vector3(-1.8f, -3.5f, 0);
        Assert.True(check.BodyFound());
        rival.position = new Vector3(4, -3.5f, 0);
        Assert.False(check.BodyFound());
    }

    [Fact]
    public void CollisionCheckKnowsContactSidesTagsLeftByEveryColliderAndRays()
    {
        LoadAlone();
        var check = _player.CollisionCheck;
        // Standing on the ground: Ground is reported below but not to the left, and the ray hit
        // below carries the Ground tag.
        Assert.True(check.CheckCollision("Ground", Vector2.down));
        Assert.False(check.CheckCollision("Ground", Vector2.left));
        Assert.Equal("Ground", check.GetCollision(-1, Vector2.down).tag);
        // One second of A brings the player to a spike on the left; 0.3 s of D moves it away from
        // the spike again.
        Hold(KeyCode.A, 1);
        Assert.True(check.CheckCollision("Spike", Vector2.left));
        Hold(KeyCode.D, 0.3f);
        Assert.False(check.CheckCollision("Spike"));

        Run(0.5f);
        var dropper = Find<ThingManager>().ThingDropper;
        var left = dropper.DropThing(EThingType.Flower);
        var right = dropper.DropThing(EThingType.Flower);
        // Two flowers touch the player from both sides; destroying one keeps the Thing contact, so
        // contacts are tracked per collider and not by the last one to leave.
        left.transform.position = _player.transform.position + new Vector3(-0.9f, -0.1f, 0);
        right.transform.position = _player.transform.position + new Vector3(0.9f, -0.1f, 0);
        Run(0.1f);
        Object.Destroy(left.gameObject);
        Run(0.1f);
        Assert.True(check.CheckCollision("Thing"));
        Object.Destroy(right.gameObject);
        Run(0.1f);
        Assert.False(check.CheckCollision("Thing"));
        // With one ray offset the check still finds Ground below; at y 2 that ray hits nothing.
        check.RaysByOffset = new[] { new Vector2(0.35f, -0.55f) };
        Assert.Equal("Ground", check.GetCollision(-1, Vector2.down).tag);
        _player.transform.position = new Vector3(0, 2, 0);
        Assert.False(check.CheckCollision(-1, Vector2.down));
    }

    [Fact]
    public void CoroutineHandlerKeepsOneRoutineATag()
    {
        LoadAlone();
        var handler = new GameObject("Handler").AddComponent<CoroutineHandler>();
        // Init runs before any StartRoutine call.
        handler.Init();
        int[] first = { 0 }, second = { 0 }, third = { 0 };
        handler.StartRoutine("tag", Count(first));
        // Starting a second routine under the same tag stops the first, which has then counted
        // only once.
        handler.StartRoutine("tag", Count(second));
        handler.StartRoutine("other", Count(third));
        Run(0.1f);
        Assert.Equal(1, first[0]);
        Assert.True(second[0] > 1);
        handler.StopRoutine("tag");
        int stopped = second[0];
        // StopRoutine freezes the tagged counter, and StopAllRoutines freezes the other one too.
        handler.StopAllRoutines();
        int all = third[0];
        Run(0.1f);
        Assert.Equal(stopped, second[0]);
        Assert.Equal(all, third[0]);
    }

    /// <summary>
    /// Counts one for each resume; the counter is shared through an array because iterator methods
    /// cannot take ref parameters.
    /// </summary>
    static IEnumerator Count(int[] counter)
    {
        while (true)
        {
            counter[0]++;
            yield return null;
        }
    }
}
