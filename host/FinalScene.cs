/*
 * Builds FinalScene entirely in code. Obj creates each GameObject, Add attaches a component and
 * fills its fields in a lambda, and the objects are wired to one another before Build returns. The
 * local functions ThingPrefab and Fighter stamp out the three Thing templates and the two
 * fighters, which share eye and leg templates, effect prefabs, sprite lists and sounds. Sound
 * keeps one SoundScriptable per key in the static _sounds list. At the end Build hands that list
 * to the AudioManager and empties it, so every Sound call has to come before that step. Listen
 * answers each game event with a GameEventListener object.
 */
using System;
using System.Collections.Generic;
using InControl;
using JulienFoucher;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game scene "FinalScene": the objects, components and values that Unity's editor would hold.
/// </summary>
public static class FinalScene
{
    public const string Name = "FinalScene";

    public static void Build()
    {
        // This is true only if InputManager already lists a device when Build runs; it becomes the
        // player's rumble setting, and the rival is built without rumble.
        bool pad = InputManager.Devices.Count > 0;

        // Sounds: each Path names a blank .wav under Game_Data/StreamingAssets.
        var bgm = Sound("bgm", loop: true);
        // talk is the only sound given variations, stored as Sounds/talk_1 and Sounds/talk_2, and
        // the only one whose VariationType is changed afterwards.
        var talk = Sound("talk", variations: new[] { "talk_1", "talk_2" });
        talk.Info.VariationType = SoundInfo.SoundVariationType.RandomExclusive;
        var menuScroll = Sound("menu_scroll");
        var menuSelect = Sound("menu_select");

        // Camera and floor.
        var camera = Add<Camera>(Obj("Main Camera", 0, 0));
        camera.transform.position = new Vector3(0, 0, -10);
        Add<ScreenShake>(camera.gameObject, s => { s.ShakeAmount = 0.2f; s.ShakeDuration = 0.3f; });
        // The ground's 30 by 1 collider is centred at y -4.5, so its top edge is at y -4. The
        // 0.5-high spikes centred at -3.75 have their bottoms on that edge, and so do the
        // fighters, which start at -3.5 with 1-high colliders.
        var ground = Solid(Obj("Ground", 0, -4.5f), 30, 1, "Ground");
        Solid(Obj("Spikes", 5, -3.75f), 0.5f, 0.5f, "Spike");
        Solid(Obj("Spikes", -6.5f, -3.75f), 0.5f, 0.5f, "Spike");

        // Things and their manager.
        var eyeSprites = new List<Sprite> { Sprite("eye_round"), Sprite("eye_slit") };
        // Each of these two list instances is handed to every Thing template, so a change to
        // either list is seen by all three kinds.
        var legSprites = new List<Sprite> { Sprite("leg_thin"), Sprite("leg_hoof") };
        // The eye and leg templates get only a SpriteRenderer, stored in Renderer within the same
        // Add call; all three Thing templates point at these two objects.
        var eye = Add<ThingEye>(Obj("ThingEye", 0, 0), e => e.Renderer = Add<SpriteRenderer>(e.gameObject));
        var leg = Add<ThingPart>(Obj("ThingLeg", 0, 0), l => l.Renderer = Add<SpriteRenderer>(l.gameObject));
        var destroyFX = Add<ParticleSystem>(Obj("DestroyFX", 0, 0), p => p.playOnAwake = true);
        Add<DestroyOnTimer>(destroyFX.gameObject, d => d.DestroyAfterTime = 0.5f);
        Engine.Prefab(eye.gameObject);
        Engine.Prefab(leg.gameObject);
        Engine.Prefab(destroyFX.gameObject);

        // Stamps out one Thing template: a 1 by 0.8 body with a rigidbody and a sprite named after
        // the lower-cased name (Sheep gives sheep, SpikeThing gives spikething). It is wired to
        // the shared eye, leg and destroy-effect objects and gets its own two-colour gradient.
        T ThingPrefab<T>(string name, EThingType type, Color from, Color to) where T : Thing
        {
            var go = Obj(name, 0, 0);
            Add<Rigidbody2D>(go);
            Add<BoxCollider2D>(go, c => c.size = new Vector2(1, 0.8f));
            Add<SpriteRenderer>(go, r => r.sprite = Sprite(name.ToLower()));
            var thing = Add<T>(go);
            thing.Type = type;
            thing.EyeSprites = eyeSprites;
            thing.LegSprites = legSprites;
            thing.EyeReference = eye;
            thing.LegReference = leg;
            thing.EyeParent = go.transform;
            thing.ColorGradient = Gradient(from, to);
            thing.DestroyFX = destroyFX;
            // Obj places objects in world coordinates before parenting them; with the template at
            // the origin, the three eye anchors sit at x -0.25, 0 and 0.25, y 0.2.
            for (int i = 0; i < 3; i++) thing.EyeSpawnTransforms.Add(Obj("EyeAnchor", -0.25f + 0.25f * i, 0.2f, go.transform).transform);
            // The four leg anchors step by 0.25 from x -0.375 to 0.375 at y -0.4, the bottom edge
            // of the 0.8-high collider.
            for (int i = 0; i < 4; i++) thing.LegSpawnTransforms.Add(Obj("LegAnchor", -0.375f + 0.25f * i, -0.4f, go.transform).transform);
            Engine.Prefab(go);
            return thing;
        }

        var things = Obj("Things", 0, 0).transform;
        var manager = Add<ThingManager>(Obj("ThingManager", 0, 0));
        // The ThingCreator sits on the manager's own object and is also stored as its
        // ThingDropper; ThingsReference holds the templates in Sheep, Flower, Spike order.
        manager.ThingDropper = Add<ThingCreator>(manager.gameObject, c =>
        {
            c.ThingsReference = new List<Thing>
            {
                ThingPrefab<SheepThing>("Sheep", EThingType.Sheep, Color.white, Color.black),
                ThingPrefab<FlowerThing>("Flower", EThingType.Flower, Color.yellow, Color.red),
                ThingPrefab<SpikeThing>("SpikeThing", EThingType.Spike, Color.gray, Color.cyan),
            };
            c.ThingParent = things;
            c.MetaGameCamera = camera;
            // GroundSurface is a child of the ground, placed at y -4, the ground's top edge.
            c.Ground = Obj("GroundSurface", 0, -4, ground).transform;
        });

        // Effects shared by the fighters.
        var bumpFX = Obj("BumpFX", 0, 0);
        Add<HitEffect>(bumpFX, h => h.CrossTransform = Obj("Cross", 0, 0, bumpFX.transform).transform);
        Add<DestroyOnTimer>(bumpFX, d => d.DestroyAfterTime = 0.3f);
        var collisionFX = Add<ParticleSystem>(Obj("CollisionFX", 0, 0), p => p.playOnAwake = true).gameObject;
        // No DestroyAfterTime is set here, so this effect keeps DestroyOnTimer's own default,
        // unlike the 0.5, 0.3 and 1 given to the other effects.
        Add<DestroyOnTimer>(collisionFX);
        var deathEffect = Add<ParticleSystem>(Obj("DeathEffect", 0, 0), p => { p.playOnAwake = p.sendCollisionMessages = true; p.reach = 2.5f; });
        deathEffect.tag = "DeathBump";
        Add<DestroyOnTimer>(deathEffect.gameObject, d => d.DestroyAfterTime = 1f);
        Engine.Prefab(bumpFX);
        Engine.Prefab(collisionFX);
        Engine.Prefab(deathEffect.gameObject);
        // One PlayerDeath event serves both fighters; near the end of Build it is answered by the
        // crash handler's Die and by reopening the root menu.
        var deathEvent = Event("PlayerDeath");

        // Builds one fighter at (x, -3.5), tagged Player. Its PlayerController and
        // MotionController are linked both ways, and it reuses the shared bump, collision and
        // death effects and the death event.
        MotionController Fighter(string name, EPlayer player, float x, bool rumble)
        {
            var go = Obj(name, x, -3.5f);
            go.tag = "Player";
            Add<Rigidbody2D>(go, r => { r.gravityScale = 3; r.constraints = RigidbodyConstraints2D.FreezeRotation; });
            var box = Add<BoxCollider2D>(go, c => c.size = new Vector2(0.8f, 1));
            Add<SpriteRenderer>(go, r => r.sprite = Sprite(name.ToLower()));
            var animator = Add<Animator>(go);
            var check = Add<CollisionCheck>(go, c =>
            {
                c.dist = 0.1f;
                // The two rays start at x ±0.35, inside the collider's half width of 0.4, and at y
                // -0.55, 0.05 below its bottom edge.
                c.RaysByOffset = new[] { new Vector2(-0.35f, -0.55f), new Vector2(0.35f, -0.55f) };
                c.MyCollider = box;
            });
            // A mask of -1 has every bit set.
            Add<BodyCheck>(go, b => { b.Box = new Rect(0.45f, -0.4f, 0.5f, 0.8f); b.Direction = Vector2.right; b.Distance = 1; b.mask = -1; });
            var controller = Add<PlayerController>(go);
            var motion = Add<MotionController>(go);
            controller.Player = player;
            // Child positions are given in world space too: the nameplate sits 0.8 above the
            // fighter at y -2.7, and the eye holder further down sits 0.1 left of it and 0.2
            // above.
            controller.Nameplate = Add<TextMeshPro>(Obj("Nameplate", x, -2.7f, go.transform));
            controller.DeathEffect = deathEffect;
            controller.MaxHealth = 3;
            controller.InitializeOnStart = true;
            // Only P1 defaults to facing right.
            controller.DefaultRight = player == EPlayer.P1;
            controller.MotionController = motion;
            motion.PlayerController = controller;
            motion.Player = player;
            motion.Animator = animator;
            motion.Renderer = go.GetComponent<SpriteRenderer>();
            // Each fighter gets its own stats object from Stats, so the player and the rival can
            // differ in rumble.
            motion.Stats = Stats(rumble);
            motion.AllowInputs = true;
            motion.CollisionCheck = check;
            motion.JumpFX = Particles("JumpFX", go);
            motion.LandFX = Particles("LandFX", go);
            motion.EnableDashFX = true;
            motion.DashEffect = Particles("DashFX", go);
            motion.StunnedFX = Particles("StunnedFX", go);
            motion.DashTrail = Add<SpriteTrail>(Obj("Trail", x, -3.5f, go.transform));
            motion.BumpFX = bumpFX;
            motion.CollisionFX = collisionFX;
            motion.PlayerDeathEvent = deathEvent;
            // Sound returns the instance already made for a key, so both fighters share one jump
            // sound, one dash sound and so on.
            motion.JumpSound = Sound("jump");
            motion.DashSound = Sound("dash");
            motion.LandSound = Sound("land");
            motion.HardLandSound = Sound("hard_land");
            motion.CollisionSound = Sound("collision");
            motion.PostCollisionSound = Sound("post_collision");
            motion.BumpSound = Sound("bump");
            motion.DeathSound = Sound("death");
            motion.HurtSound = Sound("hurt");
            motion.CrouchSound = Sound("crouch");
            motion.EyeController = Add<EyeController>(Obj("Eyes", x - 0.1f, -3.3f, go.transform), e =>
            {
                e.Eyes = Add<SpriteRenderer>(e.gameObject);
                e.EyesNormal = Sprite("eyes_normal");
                e.EyesDashing = Sprite("eyes_dashing");
                e.EyesCrouching = Sprite("eyes_crouching");
                e.EyesBumped = Sprite("eyes_bumped");
                e.EyesStunned = Sprite("eyes_stunned");
                e.EyesBlinking = Sprite("eyes_blinking");
                e.ShiftEyesTime = 0.1f;
                e.EyesRightX = 0.1f;
                e.EyesLeftX = -0.1f;
            });
            return motion;
        }

        // The player starts at x -3 and the rival at x 4; only the player's rumble follows whether
        // a pad was found.
        var player = Fighter("Player", EPlayer.P1, -3, pad);
        var rival = Fighter("Rival", EPlayer.P2, 4, false);
        // The rival is AI-driven and is given the player's transform as its dash target; its
        // controller is not among those called at round start.
        rival.IsAI = true;
        rival.AIDashTarget = player.transform;

        // The companion has no gravity and starts at (-3, -2), 1.5 above the player's start, which
        // equals the Radius set on its MotionAnchor around the player's rigidbody.
        var companion = Add<Rigidbody2D>(Obj("Companion", -3, -2), r => r.gravityScale = 0);
        Add<MotionAnchor>(companion.gameObject, a => { a.Anchor = player.GetComponent<Rigidbody2D>(); a.MyRigidbody = companion; a.Radius = 1.5f; });

        // Managers.
        var audio = Add<AudioManager>(Obj("AudioManager", 0, 0));
        Add<InputController>(Obj("InputController", 0, 0));
        Add<CrashHandler>(Obj("CrashHandler", 0, 0));
        Add<BackgroundMusic>(Obj("BackgroundMusic", 0, 0), b => b.BGM = bgm);

        // The meta game: bugs, their panel, the release timer and the speech.
        Add<BugDescriptionScripts>(Obj("BugDescriptionScripts", 0, 0), d =>
        {
            // Each {0} is a format slot. GetRandomLine picks a random entry from the list for the
            // ChangeType it is given, so each of the three lists needs at least one line.
            d.HigherLines = new List<string> { "The {0} is way too low. Turn it up!", "More {0}, please." };
            d.LowerLines = new List<string> { "The {0} is far too much. Bring it down.", "Less {0}, please." };
            d.WrongLines = new List<string> { "Something about the {0} is just wrong.", "The {0} looks off. Try another value." };
        });
        // Each of the three features lists three traits, Speed among them every time; the Dargon
        // and Bullet types get no feature.
        Add<BugCreator>(Obj("BugCreator", 0, 0), c => c.BugTypes = new List<BugCreator.Feature>
        {
            new BugCreator.Feature { EThingType = EThingType.Sheep, EThingTraits = new List<EThingTrait> { EThingTrait.Speed, EThingTrait.Color, EThingTrait.Size } },
            new BugCreator.Feature { EThingType = EThingType.Flower, EThingTraits = new List<EThingTrait> { EThingTrait.Speed, EThingTrait.Eyes, EThingTrait.Legs } },
            new BugCreator.Feature { EThingType = EThingType.Spike, EThingTraits = new List<EThingTrait> { EThingTrait.Speed, EThingTrait.Size, EThingTrait.Color } },
        });
        var queue = Add<BugQueueManager>(Obj("BugQueueManager", 0, 0));
        var tv = Obj("TV", 5, 3);
        // The bug panel is a child of the TV at the same point (5, 3); its value slider runs from
        // 1 to 10, and its colour gradient goes from green to red.
        var panel = Add<BugUIHandler>(Obj("BugPanel", 5, 3, tv.transform), h =>
        {
            h.ValueSlider = Slider(Obj("BugValue", 5, 2.5f, h.transform), 1, 10);
            h.Label = Text("BugLabel", 5, 3.5f, h.transform);
            h.RiskLevel = Text("BugRisk", 5, 3.2f, h.transform);
            h.Ignore = Add<Toggle>(Obj("IgnoreToggle", 4, 2.2f, h.transform));
            h.Critical = Add<Toggle>(Obj("CriticalToggle", 6, 2.2f, h.transform));
            h.Interactable = true;
            h.RecolorImage = Add<Image>(Obj("BugColor", 5, 3, h.transform));
            h.ColorShift = Gradient(Color.green, Color.red);
        });
        var speech = Add<MetaGamePlayerController>(Obj("MetaGamePlayer", -5, 3), m =>
        {
            m.Text = Text("Speech", -5, 3.8f, m.transform);
            m.CharacterAnimator = Add<Animator>(m.gameObject);
            m.TalkSound = talk;
        });
        var gameOver = Obj("GameOver", 0, 0);
        Add<BugInterfaceController>(Obj("BugInterface", 0, 0), b =>
        {
            b.MetaGamePlayer = speech;
            b.BugQueueManager = queue;
            b.BugUIHandler = panel;
            b.PendingBugCounter = Text("PendingBugs", 5, 1.8f);
            // Bar puts each bar at x 0 with a 0 to 100 slider. TimeRemaining and DamageBar start
            // at 100 with colour shifting on, and the other three start at 0 with it off. The y
            // values make two stacks, 4.6 to 4.0 and 1.5 to 1.2.
            b.TimeRemaining = Bar("TimeRemaining", 4.6f, 100, true);
            b.DamageBar = Bar("DamageBar", 4.3f, 100, true);
            b.BuildProgress = Bar("BuildProgress", 4.0f, 0, false);
            b.BugFixSlider = Bar("BugFixProgress", 1.5f, 0, false);
            b.QueuedBugSLider = Bar("QueuedBugs", 1.2f, 0, false);
            b.BugFixText = Text("BugFixStatus", 5, 1.5f);
            b.BugQueText = Text("BugQueueStatus", 5, 1.2f);
            b.TVObject = tv;
            b.GameOverScreeen = gameOver;
            b.FinalScoreText = Text("FinalScore", 0, 2, gameOver.transform);
            b.ReleaseStatusText = Text("ReleaseStatus", 0, 1, gameOver.transform);
            // The three GameReviewText entries under the game-over screen sit at x -4, 0 and 4, y
            // -1.
            for (int i = 0; i < 3; i++) b.GameReviewText.Add(Text("Review", -4 + 4 * i, -1, gameOver.transform));
            b.GameReviewTitles = new List<string> { "Pixel Weekly", "The Daily Bug", "Sheep Gamer", "Ship It Monthly" };
            b.GameReviews = new List<string> { "", "It has sheep.", "I could not stop crashing.", "A bold take on dragons.", "Ships with features!" };
            b.ReleaseDuration = 60f;
        });

        // The dragon, and what a death or crash does.
        var dragon = Add<DargonAnimatorHelper>(Obj("Dargon", 0, 2), d =>
        {
            Add<SpriteRenderer>(d.gameObject, r => r.sprite = Sprite("dargon"));
            d.DargonAnimator = Add<Animator>(d.gameObject);
            // Adds an Enter clip whose two timed entries name PlayDragonSound at 0.5 and
            // OnEnterComplete at 1.
            d.DargonAnimator.AddClip("Enter", (0.5f, "PlayDragonSound"), (1f, "OnEnterComplete"));
            d.FireParticles = Particles("Fire", d.gameObject);
            d.DragonRoarSound = Sound("dragon_roar");
            d.FireSound = Sound("fire", loop: true);
            d.SecondsUntilDargonEnters = 10f;
            d.SecondsUntilDargonFire = 1f;
            d.SecondsUntilDargonKill = 1.5f;
            // The kill plane is a disabled trigger centred on the player's start (-3, -3.5). At 4
            // by 1 it spans x -5 to -1, which covers the player's start but not the rival's at x
            // 4.
            Add<BoxCollider2D>(Obj("KillPlane", -3, -3.5f, d.transform), k => { k.size = new Vector2(4, 1); k.isTrigger = true; k.enabled = false; k.tag = "KillPlane"; });
        });
        // The crash screen's handler holds the ThingManager, the dragon helper and the player's
        // transform; its Die answers the PlayerDeath event.
        var crash = Add<DeathCrashHandler>(Obj("CrashScreen", 0, 0), h =>
        {
            Add<SpriteRenderer>(h.gameObject);
            h.WaitTime = 1.5f;
            h.CrashSprite = Sprite("crash_screen");
            h.DeathSprite = Sprite("death_screen");
            h.CrashSound = Sound("crash");
            h.DeathSound = Sound("die");
            h.ThingManager = manager;
            h.DargonAnimatorHelper = dragon;
            h.PlayerTransform = player.transform;
        });

        // Menus, and the scene's answers to their events.
        var roundStart = Event("RoundStart");
        var doorOpen = Event("DoorOpen");
        var doorClose = Event("DoorClose");
        // The door menu records the root menu as the one above it. Both menus share the scroll
        // sound, and each gets its own exit event from Menu.
        var rootMenu = Menu("Menu", null, menuScroll);
        var doorMenu = Menu("DoorMenu", rootMenu, menuScroll);
        // Options stack downward 0.5 apart in the order they are added: Play at y 0, Doors at -0.5
        // and Online at -1; the door menu's two options sit at 0 and -0.5.
        Option("Play", rootMenu, menuSelect, o => o.Events = new[] { roundStart });
        Option("Doors", rootMenu, menuSelect, o => o.SubMenuController = doorMenu);
        Option("Online", rootMenu, menuSelect, o => o.Available = false);
        // The door options leave the door menu open after a selection, so both can be chosen in
        // turn.
        Option("Open Door", doorMenu, menuSelect, o => { o.Events = new[] { doorOpen }; o.CloseMenuOnSelect = false; });
        Option("Close Door", doorMenu, menuSelect, o => { o.Events = new[] { doorClose }; o.CloseMenuOnSelect = false; });
        Engine.WhenAwake(rootMenu.OpenMenu);

        var bell = Add<GenericPlaySound>(Obj("RoundBell", 0, 0), g => g.Sound = Sound("round_start"));
        var bullet = Add<Bullet>(Obj("Bullet", 0, 0), b => b.Effect = Add<ParticleSystem>(b.gameObject));
        var trapDoor = Add<TrapDoor>(Obj("TrapDoor", -1, -4), t =>
        {
            t.Animator = Add<Animator>(t.gameObject);
            t.DoorOpen = Sound("door_open");
            t.DoorClose = Sound("door_close");
        });
        var penalty = Add<PenaltyBox>(Obj("PenaltyBox", -8, -3), p =>
        {
            Add<BoxCollider2D>(p.gameObject, c => { c.size = new Vector2(1.5f, 2); c.isTrigger = true; });
            p.tag = "PenaltyBox";
            p.PlayerOutEvent = Event("PlayerOut");
        });
        var whistle = Add<GenericPlaySound>(Obj("Whistle", -8, -3), g => g.Sound = Sound("whistle"));
        // Only the player's controller is hooked to the round start. Its listener is given
        // ResetPlayer, OnRoundStart, the bell's PlaySound and the bullet's Shoot.
        var fighter = player.PlayerController;
        Listen(roundStart, fighter.ResetPlayer, fighter.OnRoundStart, bell.PlaySound, bullet.Shoot);
        // Each time the door opens, the lambda looks up the player's Collider2D, the BoxCollider2D
        // added in Fighter, and passes it to the trap door.
        Listen(doorOpen, () => trapDoor.Open(player.GetComponent<Collider2D>()));
        Listen(doorClose, trapDoor.Close);
        Listen(deathEvent, crash.Die, rootMenu.OpenMenu);
        // penalty.PlayerOutEvent is set inside the PenaltyBox lambda, so it is already filled when
        // it is read here.
        Listen(penalty.PlayerOutEvent, whistle.PlaySound);

        // Every sound made by Sound during Build goes to the AudioManager here. The list is then
        // emptied, so a later Build makes new instances instead of finding these.
        audio.DefaultSoundsToLoad = _sounds.ToArray();
        _sounds.Clear();
    }

    /// <summary>
    /// Shared by Sound and Build: it fills as sounds are made and is emptied at the end of each
    /// Build.
    /// </summary>
    static readonly List<SoundScriptable> _sounds = new List<SoundScriptable>();

    /// <summary>
    /// The position is set before the parent, so callers give nested objects world coordinates.
    /// </summary>
    static GameObject Obj(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// The set action runs right after AddComponent, so the caller gets the component back with its
    /// fields already filled.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var component = go.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    /// <summary>
    /// Only the name is set, and each call makes a separate Sprite, even for a name used before.
    /// </summary>
    static Sprite Sprite(string name) => new Sprite { name = name };

    /// <summary>
    /// Two colour keys: from at time 0 and to at time 1.
    /// </summary>
    static Gradient Gradient(Color from, Color to) => new Gradient { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) } };

    /// <summary>
    /// The tag doubles as the sprite name in lower case: Ground gives ground, and Spike gives
    /// spike.
    /// </summary>
    static Transform Solid(GameObject go, float width, float height, string tag)
    {
        go.tag = tag;
        Add<BoxCollider2D>(go, c => c.size = new Vector2(width, height));
        Add<SpriteRenderer>(go, r => r.sprite = Sprite(tag.ToLower()));
        return go.transform;
    }

    /// <summary>
    /// The new particle system is placed at its parent's position and parented to it.
    /// </summary>
    static ParticleSystem Particles(string name, GameObject parent) => Add<ParticleSystem>(Obj(name, parent.transform.position.x, parent.transform.position.y, parent.transform));

    static TextMeshProUGUI Text(string name, float x, float y, Transform parent = null) => Add<TextMeshProUGUI>(Obj(name, x, y, parent));

    static Slider Slider(GameObject go, float min, float max) => Add<Slider>(go, s => { s.minValue = min; s.maxValue = max; });

    /// <summary>
    /// Each bar sits at x 0 and holds its own 0 to 100 slider on the same object, a green-to-red
    /// gradient, and a child fill image named after the bar plus Fill.
    /// </summary>
    static SliderControl Bar(string name, float y, float initial, bool shiftColor) => Add<SliderControl>(Obj(name, 0, y), c =>
    {
        c.Slider = Slider(c.gameObject, 0, 100);
        c.InitialValue = initial;
        c.ShouldShiftColor = shiftColor;
        c.ColorShift = Gradient(Color.green, Color.red);
        c.ImageToColorShift = Add<Image>(Obj(name + "Fill", 0, y, c.transform));
    });

    /// <summary>The sound of that key, made on first use.</summary>
    static SoundScriptable Sound(string key, bool loop = false, string[] variations = null)
    {
        // A call with a key already made returns that sound unchanged and ignores its loop and
        // variations arguments.
        var sound = _sounds.Find(s => s.Key == key);
        if (sound != null) return sound;
        sound = ScriptableObject.CreateInstance<SoundScriptable>();
        sound.name = sound.Key = key;
        // Paths are relative: jump gives Sounds/jump, and each variation path is built the same
        // way.
        sound.Path = "Sounds/" + key;
        sound.Info.Loop = loop;
        foreach (var variation in variations ?? new string[0]) sound.VariationsPaths.Add("Sounds/" + variation);
        _sounds.Add(sound);
        return sound;
    }

    /// <summary>
    /// Unlike Sound, this looks nothing up: each call makes a new GameEvent, even for a name used
    /// before.
    /// </summary>
    static GameEvent Event(string name)
    {
        var gameEvent = ScriptableObject.CreateInstance<GameEvent>();
        gameEvent.name = name;
        return gameEvent;
    }

    /// <summary>
    /// Each call adds one listener object named after the event, such as RoundStart Listener, and
    /// adds every given call to its Response.
    /// </summary>
    static void Listen(GameEvent gameEvent, params UnityAction[] calls)
    {
        Add<GameEventListener>(Obj(gameEvent.name + " Listener", 0, 0), l =>
        {
            l.Event = gameEvent;
            foreach (var call in calls) l.Response.AddListener(call);
        });
    }

    /// <summary>
    /// Each menu gets its own CanvasGroup and an exit event named after it, such as MenuExit and
    /// DoorMenuExit.
    /// </summary>
    static MenuController Menu(string name, MenuController above, SoundScriptable scroll) => Add<MenuController>(Obj(name, 0, 0), m =>
    {
        m.Canvas = Add<CanvasGroup>(m.gameObject);
        m.AboveMenu = above;
        m.ExitMenuEvent = Event(name + "Exit");
        m.MenuScrollSound = scroll;
        m.OptionSelectBuffer = 0.2f;
    });

    static void Option(string name, MenuController menu, SoundScriptable select, Action<MenuOption> set)
    {
        // childCount is read before Obj parents the new option, so it counts only earlier options;
        // the pointer is the option's child, not the menu's, so it adds nothing to that count.
        var option = Add<MenuOption>(Obj(name, 0, -menu.transform.childCount * 0.5f, menu.transform));
        option.OptionText = Add<TextMeshProUGUI>(option.gameObject, t => t.text = name);
        // The pointer starts hidden at x -1, one unit left of the option, and at the option's y.
        option.Pointer = Add<Image>(Obj(name + " Pointer", -1, option.transform.position.y, option.transform), i => i.enabled = false);
        option.MenuSelectSound = select;
        set(option);
    }

    /// <summary>
    /// Makes a new stats object on each call. Only rumble depends on the argument; every other
    /// value is the same for both fighters.
    /// </summary>
    static PlayerStatsScriptable Stats(bool rumble)
    {
        var s = ScriptableObject.CreateInstance<PlayerStatsScriptable>();
        s.Speed = 6; s.LowerDeadZone = 0.2f; s.UpperDeadZone = 0.9f;
        s.EnableRumble = rumble; s.RumbleDuration = 0.2f; s.BumpRumble = 0.5f; s.DeathRumble = 1f;
        s.JumpForceMax = 12; s.JumpForceMin = 5;
        s.DashCooldown = 0.3f; s.WhiffedDashCooldown = 0.4f; s.DashForce = 18; s.DashDiveForce = 22; s.DashDuration = 0.2f; s.GroundDashShake = 0.2f;
        s.HitPauseShake = 0.05f;
        s.SlowPercentWhileStunned = 0.5f;
        s.BumpForce = 12; s.BumpCollisionForce = 6; s.BumpedDuration = 0.25f; s.StunDuration = 0.5f;
        s.DeathBumpForce = 10; s.DeathStunDuration = 1f; s.BumpShake = 0.15f;
        s.DashFrequency = 3; s.JumpFrequency = 2; s.JumpHeightFrequency = 0.3f; s.MoveFrequency = 1; s.MoveDurationFrequency = 1;
        return s;
    }
}
