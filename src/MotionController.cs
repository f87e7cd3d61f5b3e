/*
 * Drives one player character's movement and combat on a 2D rigidbody through a table of
 * PlayerState objects keyed by EPlayerState. Update and FixedUpdate forward to the current state,
 * which calls back into public actions such as MoveHorizontal, Jump, Dash and AIDash. Unity
 * collision, trigger and particle callbacks, and their Network-named twins that take a tag
 * directly, refresh contact flags and route ground, Thing, spike, penalty box and death-bump
 * events. Timed phases (dash, dash cooldown, hit pause, knockback, stun) run as coroutines on a
 * lazily added CoroutineHandler under string tags, and several of them end by switching state.
 * Initialize must run before Update, because it fills the state table and sets the rigidbody that
 * the gravity and velocity code rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MotionController : MonoBehaviour, IBumpable
{
    public PlayerController PlayerController;

    private CoroutineHandler _coroutineHandler;
    /// <summary>
    /// The handler is created on first access: the getter adds a CoroutineHandler component to this
    /// GameObject and calls Init, so every tagged routine in this class shares that one handler.
    /// </summary>
    public CoroutineHandler CoroutineHandler 
    {
        get
        {
            if (_coroutineHandler == null)
            {
                _coroutineHandler = gameObject.AddComponent<CoroutineHandler>();
                _coroutineHandler.Init();
            }
            return _coroutineHandler;
        }
    }
    public Animator Animator;

    public bool IsAI;
    public Transform AIDashTarget;

    public EInputMode InputMode;
    public InControl.InputDevice Device;
    private bool _deviceAttached;
    /// <summary>
    /// Holds the running vibration coroutine so that a new Rumble can stop the previous one first.
    /// </summary>
    private Coroutine _rumbleRoutine;

    public EPlayer Player;

    private Rigidbody2D _rigidbody;
    public Collider2D Collider;
    /// <summary>
    /// Initialize replaces this with the rigidbody's own gravityScale, and SetGravity restores that
    /// value after a dash or a reset.
    /// </summary>
    private float _defaultGravity = 10f;
    public Rigidbody2D Rigidbody
    {
        get
        {
            return _rigidbody;
        }
    }

    /// <summary>
    /// Null-safe wrapper over the rigidbody velocity: before Initialize assigns _rigidbody, reads
    /// return zero and writes are dropped.
    /// </summary>
    public Vector2 Velocity
    {
        get
        {
            if (_rigidbody != null)
            {
                return _rigidbody.velocity;
            }
            return Vector2.zero;
        }
        set
        {
            if(_rigidbody != null)
            {
                _rigidbody.velocity = value;
            }
        }
    }

    public PlayerStatsScriptable Stats;
    public bool AllowInputs = false;

    bool _facingRight = false;
    /// <summary>
    /// Setting this also calls EyeController.ShiftEyes, so even an unchanged value reaches the
    /// eyes.
    /// </summary>
    private bool FacingRight
    {
        get
        {
            return _facingRight;
        }
        set
        {
            _facingRight = value;
            EyeController.ShiftEyes(value);
        }
    }
    private bool _defaultRight;

    public CollisionCheck CollisionCheck;
    private bool _grounded;
    private bool _isJumping;
    public ParticleSystem JumpFX;
    public ParticleSystem LandFX;

    /// <summary>
    /// These flags are refreshed only by CheckCollisions, which runs on collision enter and exit,
    /// so between contact changes they keep their last values.
    /// </summary>
    private bool PlayerAbove;
    private bool PlayerBelow;
    private bool PlayerLeft;
    private bool PlayerRight;
    private bool GroundBelow;

    private bool _crouching;

    public BooleanScriptable CanDashScriptable;
    public bool EnableDashFX;
    public ParticleSystem DashEffect;
    public JulienFoucher.SpriteTrail DashTrail;
    public bool IsDashing;
    /// <summary>
    /// Set while a hit pause runs. While it is set, collision callbacks return early, CheckBody
    /// starts no bump and CanBumpOther refuses.
    /// </summary>
    private bool _colliding;
    private bool _coolingDown;
    /// <summary>
    /// Marks a knockback in progress. GroundEnter reads it to change horizontal speed on landing,
    /// and BumpedTimer or ResetBehaviour clears it.
    /// </summary>
    private bool _bumped;

    public GameObject BumpFX;
    public ParticleSystem StunnedFX;
    public GameObject CollisionFX;

    [HideInInspector]
    public Thing OtherThing;

    /// <summary>
    /// The states are created once in InitializePlayerStates and then reused, so each state's
    /// fields persist between visits.
    /// </summary>
    private Dictionary<EPlayerState, PlayerState> _playerStates;
    private PlayerState _currState;

    public SpriteRenderer Renderer;
    public EyeController EyeController;
    public GameEvent PlayerDeathEvent;

    /// <summary>
    /// These tags identify routines inside CoroutineHandler, where starting, stopping and replacing
    /// all go by these strings. The dash tag also serves as the Animator trigger name.
    /// </summary>
    private const string DashRoutineTag = "Dash";
    private const string DashCooldownRoutineTag = "DashCooldown";
    private const string HitPauseRoutineTag = "HitPause";
    private const string StartBumpOtherRoutineTag = "StartBumpOther";
    private const string BumpedOtherRoutineTag = "BumpOther";
    private const string BumpedRoutineTag = "Bumped";
    private const string StunnedRoutineTag = "Stun";

    private float PitchModifier;
    public SoundScriptable JumpSound;
    public SoundScriptable DashSound;
    public SoundScriptable LandSound;
    public SoundScriptable HardLandSound;
    public SoundScriptable CollisionSound;
    public SoundScriptable PostCollisionSound;
    public SoundScriptable BumpSound;
    public SoundScriptable DeathSound;
    public SoundScriptable HurtSound;
    public SoundScriptable CrouchSound;

    public DeathCrashHandler DeathCrashHandler;

    /// <summary>
    /// Sets up the physics references, the joystick and the state table, then enters Standby and at
    /// once Neutral, so Neutral's Enter runs after Standby's Exit. The gravity read here becomes
    /// the value that every later SetGravity(_defaultGravity) restores.
    /// </summary>
    public void Initialize(EPlayer player, bool defaultRight)
    {
        DeathCrashHandler = FindObjectOfType<DeathCrashHandler>();

        _rigidbody = GetComponent<Rigidbody2D>();
        Collider = GetComponent<Collider2D>();
        _defaultGravity = _rigidbody.gravityScale;

        _defaultRight = defaultRight;
        SetJoystick(player);
        InitializePlayerStates();
        ChangeStates(EPlayerState.Standby);
        ChangeStates(EPlayerState.Neutral);
    }

    public void SetPlayer(EPlayer player)
    {
        Player = player;
        SetJoystick(player);
    }

    void SetJoystick(EPlayer player)
    {
        Device = InputController.Instance.GetDevice((int)Player);
        _deviceAttached = true;
    }

    /// <summary>
    /// Clears the device only when the removed device is the one this player holds; other removals
    /// are ignored.
    /// </summary>
    void RemoveJoystick(InControl.InputDevice device)
    {
        if(device == Device)
        {
            Device = null;
            _deviceAttached = false;
        }
    }

    /// <summary>
    /// Does nothing when Stats.EnableRumble is off. A rumble already in progress is stopped and its
    /// vibration cut before the new one starts, so back-to-back hits restart the timer at the new
    /// intensity instead of stacking.
    /// </summary>
    protected void Rumble(float intensity)
    {
        if (!Stats.EnableRumble)
        {
            return;
        }

        if(_rumbleRoutine != null)
        {
            Device.StopVibration();
            StopCoroutine(_rumbleRoutine);
            _rumbleRoutine = null;
        }

        _rumbleRoutine = StartCoroutine(RumbleRoutine(intensity));
    }

    /// <summary>
    /// Vibrates for Stats.RumbleDuration seconds, then stops. It is started with this component's
    /// StartCoroutine, not through CoroutineHandler.
    /// </summary>
    IEnumerator RumbleRoutine(float intensity)
    {
        Device.Vibrate(intensity);
        yield return new WaitForSeconds(Stats.RumbleDuration);
        Device.StopVibration();
    }

    /// <summary>
    /// Pins the body in place and parks the state machine in Standby; OnSpawned lifts the pin.
    /// </summary>
    public void OnPrepSpawn()
    {
        _rigidbody.constraints = RigidbodyConstraints2D.FreezePosition;
        ChangeStates(EPlayerState.Standby);
    }

    /// <summary>
    /// The second assignment replaces the first, leaving only rotation frozen.
    /// </summary>
    public void OnSpawned()
    {
        _rigidbody.constraints = RigidbodyConstraints2D.None;
        _rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    /// <summary>
    /// Every EPlayerState passed to ChangeStates must be registered here. Crouching is not
    /// registered; it appears only as an eye pose in Crouch. Each state receives this controller
    /// and its own type value.
    /// </summary>
    private void InitializePlayerStates()
    {
        _playerStates = new Dictionary<EPlayerState, PlayerState>();
        _playerStates.Add(EPlayerState.Standby, new PlayerStandby(PlayerController, this, EPlayerState.Standby));
        _playerStates.Add(EPlayerState.Neutral, new PlayerNeutral(PlayerController, this, EPlayerState.Neutral));
        _playerStates.Add(EPlayerState.Dashing, new PlayerDashing(PlayerController, this, EPlayerState.Dashing));
        _playerStates.Add(EPlayerState.DashCooldown, new PlayerDashCooldown(PlayerController, this, EPlayerState.DashCooldown));
        _playerStates.Add(EPlayerState.Dead, new PlayerDead(PlayerController, this, EPlayerState.Dead));
        _playerStates.Add(EPlayerState.Stunned, new PlayerStunned(PlayerController, this, EPlayerState.Stunned));
        _playerStates.Add(EPlayerState.Bumped, new PlayerBumped(PlayerController, this, EPlayerState.Bumped));
    }

    public void ChangeStates(EPlayerState toState)
    {
        PerformChangeState(toState);
    }

    /// <summary>
    /// Re-entering the current state is a no-op, so Enter does not rerun and the state's own timers
    /// are not reset. Otherwise the old state's Exit is told the target before the new state's
    /// Enter runs, and the eyes follow. An unregistered value throws KeyNotFoundException from the
    /// dictionary lookup.
    /// </summary>
    private void PerformChangeState(EPlayerState toState)
    {
        if (_currState == _playerStates[toState])
        {
            return;
        }


        if(_currState != null)
        {
            _currState.Exit(toState);
        }
      
        _currState = _playerStates[toState];
        _currState.Enter();
        EyeController.SetEyes(toState);
    }

    /// <summary>
    /// Returns the player to startState, forgets any touched Thing, clears the dash flag, and
    /// restores default facing (which also moves the eyes) and default gravity. It neither stops
    /// running routines nor changes velocity.
    /// </summary>
    public void ResetMotionController(EPlayerState startState)
    {
        ChangeStates(startState);

        OtherThing = null;

        IsDashing = false;
        FacingRight = _defaultRight;
        SetGravity(_defaultGravity);
    }

    /// <summary>
    /// State logic runs first, then CheckBody may start a bump from the current contact. Grounding
    /// is recomputed last, from the latest contact flags, for the next frame's state logic.
    /// </summary>
    private void Update()
    {
        _currState.Update();

        CheckBody();
        CheckGround();
    }

    /// <summary>
    /// Ground counts for either a "Ground" or a "Thing" contact below, and each neighbor flag is a
    /// directional check for "Player".
    /// </summary>
    public void CheckCollisions()
    {
        GroundBelow = CollisionCheck.CheckCollision("Ground") || CollisionCheck.CheckCollision("Thing");
        PlayerAbove = CollisionCheck.CheckCollision("Player", Vector2.up);
        PlayerBelow = CollisionCheck.CheckCollision("Player", Vector2.down);
        PlayerLeft = CollisionCheck.CheckCollision("Player", Vector2.left);
        PlayerRight = CollisionCheck.CheckCollision("Player", Vector2.right);
    }

    private void FixedUpdate()
    {
        _currState.FixedUpdate();
    }

    /// <summary>
    /// A held jump suppresses ground contact, but standing on another player always counts as
    /// grounded. Example: right after Jump, GroundBelow may still be true from the takeoff, yet
    /// _grounded becomes false, so crouching and the grounded bump rules treat the player as
    /// airborne.
    /// </summary>
    void CheckGround()
    {
        _grounded = (!_isJumping && GroundBelow) || PlayerBelow;
    }

    /// <summary>
    /// Bumps are started here each frame, not in the collision callback, so a dash that begins
    /// while the player already touches a Thing still bumps it once IsDashing is set.
    /// </summary>
    void CheckBody()
    {
        if(OtherThing != null && !_colliding)
        {
            BodyFound();
        }
    }

    void BodyFound()
    {
        if (IsDashing)
        {
            BumpOther(OtherThing);
        }
    }

    public void MoveHorizontal(float horizontal, bool stunned = false)
    {
        PerformMoveHorizontal(horizontal, stunned);
    }

    /// <summary>
    /// Movement applies only in Neutral, Stunned and DashCooldown. Any nonzero input is snapped to
    /// full speed in the direction of its sign, so analog magnitude is ignored, and zero input
    /// leaves the current velocity untouched. Example: Speed 8 and SlowPercentWhileStunned 0.25
    /// while stunned give 8 * 0.75 = 6.
    /// </summary>
    private void PerformMoveHorizontal(float horizontal, bool stunned)
    {
        if (_currState.Type != EPlayerState.Neutral && _currState.Type != EPlayerState.Stunned && _currState.Type != EPlayerState.DashCooldown)
        {
            return;
        }

        if (horizontal != 0)
        {
            // Only a change of direction goes through the FacingRight setter, which avoids a
            // ShiftEyes call on every frame of movement.
            if (FacingRight != (horizontal > 0))
            {
                FacingRight = (horizontal > 0);
            }

            horizontal = (FacingRight == true) ? 1 : -1;

            // The sprite is flipped when the player faces left.
            Renderer.flipX = !FacingRight;
            float speed = stunned ? Stats.Speed * (1 - Stats.SlowPercentWhileStunned) : Stats.Speed;
            Velocity = new Vector2(speed * horizontal, Velocity.y);
        }
    }

    /// <summary>
    /// Heads toward AIDashTarget on x only. Within 1 unit horizontally it passes zero, which leaves
    /// velocity unchanged. Example: target x 3 and own x 5 are 2 apart, so horizontal is -1.
    /// </summary>
    public void AIMove(bool stunned = false)
    {
        float horizontal = AIDashTarget.position.x < transform.position.x ? -1 : 1;

        Vector3 targetPos = new Vector3(AIDashTarget.position.x, 0, 0);
        Vector3 playerPos = new Vector3(transform.position.x, 0, 0);

        if (Vector3.Distance(targetPos, playerPos) <= 1)
        {
            horizontal = 0;
        }

        MoveHorizontal(horizontal, stunned);
    }

    /// <summary>
    /// A jump is allowed only from Neutral or DashCooldown, on the ground, while not dashing and
    /// not already jumping. Upward speed is set outright to JumpForceMax rather than added to the
    /// current speed.
    /// </summary>
    public void Jump()
    {
        if (_currState.Type != EPlayerState.Neutral && _currState.Type != EPlayerState.DashCooldown)
        {
            return;
        }

        if (!_grounded || IsDashing || _isJumping)
        {
            return;
        }

        _isJumping = true;
        SetCrouching(false);
        JumpFX.Play();
        PlaySound(JumpSound);

        Velocity = new Vector2(Velocity.x, Stats.JumpForceMax);

        Animator.SetTrigger("Jump");
    }

    public void ReleaseJump()
    {
        if (!_isJumping)
        {
            return;
        }

        PerformReleaseJump();
    }

    /// <summary>
    /// Gives variable jump height: releasing while still rising faster than JumpForceMin cuts
    /// upward speed to that value. Example: with JumpForceMin 5, a release at 9 gives 5, while a
    /// release at 3 leaves 3. In any other state than Neutral, Stunned or DashCooldown it returns
    /// before JumpEnded, so _isJumping stays set.
    /// </summary>
    private void PerformReleaseJump()
    {
        if(_currState.Type != EPlayerState.Neutral && _currState.Type != EPlayerState.Stunned && _currState.Type != EPlayerState.DashCooldown)
        {
            return;
        }

        if (Velocity.y > Stats.JumpForceMin)
        {
            Velocity = new Vector2(Velocity.x, Stats.JumpForceMin);
        }

        JumpEnded();
    }

    /// <summary>
    /// Clearing the flag lets CheckGround count ground contact again.
    /// </summary>
    public void JumpEnded()
    {
        _isJumping = false;
        //Those trigger are used to cancel others animations. May not be the cleanest solution
        Animator.SetTrigger("Idle");
    }

    public void Dash(Vector2 direction)
    {
        PerformDash(direction);
    }

    /// <summary>
    /// A dash starts only from Neutral. Gravity is zeroed for the dash and restored by EndDash or
    /// ResetBehaviour, and the motion itself runs in DashRoutine under the dash tag.
    /// </summary>
    void PerformDash(Vector2 dir)
    {
        if (_currState.Type != EPlayerState.Neutral)
        {
            return;
        }

        ChangeStates(EPlayerState.Dashing);

        Animator.SetTrigger(DashRoutineTag);
        PlaySound(DashSound);

        IsDashing = true;
        SetGravity(0);

        CoroutineHandler.StartRoutine(DashRoutineTag, DashRoutine(dir));
    }

    /// <summary>
    /// Sets each axis to 0 when the target is within 1 unit on that axis, otherwise to -1 or 1
    /// toward it, and sets facing from x. Example: a target 3 to the right and 0.5 above gives (1,
    /// 0). When both axes are zero, DashRoutine falls back to the facing direction.
    /// </summary>
    public void AIDash(bool sendToNetwork = false)
    {
        Vector2 direction = new Vector2();

        if(Mathf.Abs(AIDashTarget.position.x - transform.position.x) <= 1.0f)
        {
            direction.x = 0.0f;
        }
        else if (AIDashTarget.position.x < transform.position.x)
        {
            direction.x = -1f;
            FacingRight = false;
        }
        else
        {
            direction.x = 1f;
            FacingRight = true;
        }

        if (Mathf.Abs(AIDashTarget.position.y - transform.position.y) <= 1.0f)
        {
            direction.y = 0.0f;
        }
        else if (AIDashTarget.position.y > transform.position.y)
        {
            direction.y = 1f;
        }
        else
        {
            direction.y = -1f;
        }     

        Dash(direction);
    }

    /// <summary>
    /// A zero input, or a non-upward input while standing on ground or a Thing, becomes a straight
    /// horizontal dash in the facing direction. Example: input (-1, -1) on the ground while facing
    /// right becomes (1, 0).
    /// </summary>
    IEnumerator DashRoutine(Vector2 direction)
    {
        Vector2 dir = new Vector2();

        if(direction == Vector2.zero || (direction.y <= 0 && GroundBelow))
        {
            dir = FacingRight ? Vector2.right : Vector2.left;
        }
        else
        {
            dir = MotionUtil.EightWayNormalized(direction.normalized); 
        }

        // When the dash comes from a blocked angle, the remembered Thing is dropped so CheckBody
        // does not bump it; a new contact can still set it again.
        if (!CanBumpOther(dir))
        {
            if (OtherThing != null)
            {
                OtherThing = null;
            }
        }

        // Downward dashes use DashDiveForce and all others use DashForce, and the velocity is
        // replaced outright.
        float force = dir.y < 0 ? Stats.DashDiveForce : Stats.DashForce;

        Velocity = dir * force;

        if (dir.y > 0) { JumpFX.Play(); }

        DashFX(true);

        // Reaching the end without a hit ends the dash as a whiff, which gives
        // WhiffedDashCooldown.
        yield return new WaitForSeconds(Stats.DashDuration);

        DashFX(false);

        EndDash();
    }

    private void DashFX(bool play)
    {
        if (!EnableDashFX)
        {
            return;
        }

        if (play)
        {
            DashEffect.Play();
        }
        else
        {
            DashEffect.Stop();
        }
    }

    private void BumpOther(Thing otherBody)
    {
        PerformBumpOther(otherBody);
    }

    /// <summary>
    /// Gathers the bump geometry before cancelling the dash: bumpDirX is the raw x offset to the
    /// other body, and bumpDirY is zero on the ground or otherwise this body's current vertical
    /// speed. The dash then ends as a hit, so Stats.DashCooldown applies, and the bump itself is
    /// delivered at the end of the frame with Stats.BumpForce.
    /// </summary>
    private void PerformBumpOther(Thing otherBody)
    {
        PlaySound(BumpSound);

        DashTrail.DisableTrail();
        Rumble(Stats.BumpRumble);
        GameObject bumpFX = Instantiate(BumpFX);
        Vector3 midPoint = Vector3.Lerp(transform.position, otherBody.transform.position, 0.5f);
        bumpFX.transform.position = midPoint;

        float bumpDirX = otherBody.transform.position.x - transform.position.x;
        float bumpDirY = _grounded ? 0 : Velocity.y;

        System.Action<float> bumpAction = GetBumpAction(otherBody, bumpDirX, bumpDirY);

        CancelDash(true);

        bumpAction(Stats.BumpForce);
    }

    /// <summary>
    /// Captures the target and the direction so that a caller can apply the same bump later with a
    /// force of its choosing: BumpForce for a direct bump, or BumpCollisionForce after a hit pause.
    /// </summary>
    System.Action<float> GetBumpAction(Thing otherBody, float bumpDirX, float bumpDirY)
    {
        return delegate (float force) {
            StartCoroutine(BumpNextFrame(otherBody, bumpDirX, bumpDirY, force));
            ScreenShake.Instance.SetShake(Stats.BumpShake);
        };
    }

    private void Clash(System.Action<float> endClashAction, float clashDuration, float bumpDirX, float bumpDirY, Vector3 midPoint)
    {
        PerformClash(clashDuration, endClashAction, midPoint, bumpDirX, bumpDirY);
    }

    /// <summary>
    /// Runs the hit pause under its own tag, with its length taken from Stats.HitPauseDuration.
    /// </summary>
    private void PerformClash(float clashDuration, Action<float> endClashAction, Vector3 midPoint, float bumpDirX, float bumpDirY)
    {
        CoroutineHandler.StartRoutine(HitPauseRoutineTag, CollisionPause(Stats.HitPauseDuration, endClashAction, midPoint, bumpDirX, bumpDirY));
    }

    /// <summary>
    /// Refuses a bump during a hit pause, or when the dash points across or away from a touching
    /// player. The refused cases are a pure vertical dash with a player beside, a pure horizontal
    /// dash with one above or below, a dash down with one above or up with one below, and a dash
    /// right with one on the left or left with one on the right. Example: dashing (1, 0) with
    /// PlayerBelow true is refused.
    /// </summary>
    bool CanBumpOther(Vector2 direction)
    {
        bool bumpingUp = direction.y != 0 && direction.x == 0 && (PlayerLeft || PlayerRight);
        bool bumpingHorizontally = direction.x != 0 && direction.y == 0 && (PlayerAbove || PlayerBelow);
        bool bumpingDown = (direction.y < 0) && PlayerAbove || (direction.y > 0 && PlayerBelow);
        bool bumpingBackward = (direction.x > 0 && PlayerLeft) || ((direction.x < 0 && PlayerRight));

        return !_colliding && 
            !bumpingHorizontally &&
            !bumpingUp &&
            !bumpingDown &&
            !bumpingBackward;
    }

    /// <summary>
    /// Waits for the end of the frame, then scales an upward bump by BumpUpForceMultiplier.
    /// Example: force 10, multiplier 1.5 and dirY 4 give 15, while a dirY of 0 or below keeps 10.
    /// Finishing clears _colliding.
    /// </summary>
    IEnumerator BumpNextFrame(Thing other, float dirX, float dirY, float force)
    {
        yield return new WaitForEndOfFrame();

        float bumpForce = force;

        if (dirY > 0)
        {
            bumpForce *= Stats.BumpUpForceMultiplier;
        }

        Vector2 dir = new Vector2(dirX, dirY);

        other.Bumped(dir, FacingRight, bumpForce, Stats.BumpedDuration, Stats.StunDuration);

        _colliding = false;
    }

    /// <summary>
    /// Holds the body at its start position with a jitter while _colliding blocks collision
    /// handling and the remembered Thing is cleared. Each frame the x and y offsets are random
    /// values from 0 to HitPauseShake times the intensity, so the body only shifts toward positive
    /// x and y. With HitPauseFade, the intensity is the fraction of time left: 0.05 s left of 0.2
    /// gives 0.25. The start position is restored before the delayed bump starts with
    /// BumpCollisionForce.
    /// </summary>
    IEnumerator CollisionPause(float duration, Action<float> afterPause, Vector3 midPoint, float bumpDirX, float bumpDirY)
    {
        PlaySound(CollisionSound);

        _colliding = true;
        OtherThing = null;
        float time = duration;
        Vector2 pos = transform.position;
        float shake = Stats.HitPauseShake;
        while (time > 0)
        {
            time -= Time.deltaTime;

            float intensity = Stats.HitPauseFade ? time / duration : 1;
            float newPosX = pos.x + UnityEngine.Random.Range(0, shake) * intensity;
            float newPosY = pos.y + UnityEngine.Random.Range(0, shake) * intensity;

            transform.position = new Vector2(newPosX, newPosY);
            yield return null;
        }
        transform.position = pos;

        afterPause(Stats.BumpCollisionForce);
        _colliding = false;

        GameObject clashFX = Instantiate(CollisionFX);
        clashFX.transform.position = midPoint;

        PlaySound(PostCollisionSound);
    }

    /// <summary>
    /// Performs the same aftermath as the end of CollisionPause without a pause, but clears
    /// _colliding and shows the effect before running the bump.
    /// </summary>
    private void PerformPostCollisionAction(Action<float> afterPause, float clashDuration, float bumpDirX, float bumpDirY, Vector3 midPoint)
    {
        _colliding = false;

        GameObject clashFX = Instantiate(CollisionFX);
        clashFX.transform.position = midPoint;

        PlaySound(PostCollisionSound);
        afterPause(Stats.BumpCollisionForce);
    }

    /// <summary>
    /// Receives a knockback. ResetBehaviour first ends any dash and jump and calls StopAllRoutines
    /// on the handler. On the ground a downward push loses its y part, so the body slides rather
    /// than pressing into the floor; if that leaves a zero vector, normalized stays zero and no
    /// knockback speed is applied.
    /// </summary>
    public void Bumped(Vector2 direction, bool fromRight, float force, float bumpedDuration, float stunnedDuration)
    {
        ResetBehaviour();

        _bumped = true;
        Rumble(Stats.BumpRumble);

        direction = MotionUtil.SixWayNormalized(direction.normalized, fromRight);

        if(_grounded && direction.y < 0)
        {
            direction.y = 0;
        }

        Velocity = (direction.normalized * force);
        CoroutineHandler.StartRoutine(BumpedRoutineTag,BumpedTimer(bumpedDuration, stunnedDuration));
    }

    /// <summary>
    /// Chains two phases: the Bumped state for bumpDuration, then the stun routine under its own
    /// tag, which returns to Neutral. Example: a 0.3 s bump and a 1 s stun give 1.3 s before
    /// Neutral.
    /// </summary>
    IEnumerator BumpedTimer(float bumpDuration, float stunDuration)
    {
        ChangeStates(EPlayerState.Bumped);
        yield return new WaitForSeconds(bumpDuration);
        _bumped = false;
        SetStunned(stunDuration);
    }

    public void SetStunned(float duration)
    {
        CoroutineHandler.StartRoutine(StunnedRoutineTag, StunnedTimer(duration));
    }

    IEnumerator StunnedTimer(float duration)
    {
        ChangeStates(EPlayerState.Stunned);
        yield return new WaitForSeconds(duration);
        ChangeStates(EPlayerState.Neutral);
    }

    void SetGravity(float gravity)
    {
        _rigidbody.gravityScale = gravity;
    }

    /// <summary>
    /// Stops any dash and cooldown routines before starting one fresh cooldown, so an earlier
    /// cooldown is replaced. A hit uses Stats.DashCooldown, and a whiff or a ground landing uses
    /// WhiffedDashCooldown.
    /// </summary>
    void EndDash(bool playerHit = false)
    {
        IsDashing = false;
        SetGravity(_defaultGravity);

        CoroutineHandler.StopRoutine(DashCooldownRoutineTag);
        CoroutineHandler.StopRoutine(DashRoutineTag);
        CoroutineHandler.StartRoutine(DashCooldownRoutineTag, DashCooldownTimer(playerHit ? Stats.DashCooldown : Stats.WhiffedDashCooldown));
    }

    void CancelDash(bool playerHit)
    {
        EndDash(playerHit);
    }

    /// <summary>
    /// Holds DashCooldown for the given seconds, which blocks a new dash because PerformDash
    /// requires Neutral, then returns to Neutral.
    /// </summary>
    IEnumerator DashCooldownTimer(float cooldown)
    {
        ChangeStates(EPlayerState.DashCooldown);
        yield return new WaitForSeconds(cooldown);
        ChangeStates(EPlayerState.Neutral);
    }

    IEnumerator DashRefreshRoutine()
    {
        if (_currState.Type == EPlayerState.DashCooldown) {
            while (_coolingDown) {
                yield return null;
            }

            ChangeStates(EPlayerState.Neutral);
        }
    }

    /// <summary>
    /// Crouching changes only on the ground and only when the value differs, so repeated calls do
    /// not replay the sound.
    /// </summary>
    public void SetCrouching(bool crouching)
    {
        if (!_grounded || _crouching == crouching) {
            return;
        }

        Crouch(crouching);
    }

    /// <summary>
    /// Standing up restores the eye pose of the current state.
    /// </summary>
    void Crouch(bool crouching)
    {
        PlaySound(CrouchSound);
        _crouching = crouching;
        EyeController.SetEyes(crouching ? EPlayerState.Crouching : _currState.Type);
    }

    /// <summary>
    /// Pushes the player away from the particle's position, with fromRight true when the particle
    /// is to the right. It uses the death force and death stun duration in place of the normal bump
    /// values.
    /// </summary>
    private void BumpedByDeath(Vector3 otherPos)
    {
        Bumped((Vector2)transform.position - (Vector2)otherPos, otherPos.x > transform.position.x, Stats.DeathBumpForce, Stats.BumpedDuration, Stats.DeathStunDuration);
    }

    /// <summary>
    /// Contact flags are refreshed before routing so that GroundEnter and later grounding see the
    /// new contact. During a hit pause all routing is skipped, and relativeVelocity is passed on
    /// for the landing adjustment in GroundEnter.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        string tag = collision.gameObject.tag;
        Vector2 velocity = collision.relativeVelocity;

        CheckCollisions();

        if (_colliding)
        {
            return;
        }

        GameObject otherBody = collision.gameObject;

        switch (tag)
        {
            case "Ground":
                GroundEnter(velocity);
                break;
            case "Thing":
                BodyEnter(otherBody);
                break;
            case "Spike":
                PlayerController.DecrementHealth();
                break;
            default:
                break;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        ColExit(collision.gameObject.tag);
    }

    public void OnCollisionExit2DNetwork(string tag)
    {
        ColExit(tag);
    }

    /// <summary>
    /// Shared by the physics callback and the network path. Leaving a Thing forgets it so no bump
    /// follows, unless a hit pause is running, in which case the exit is ignored.
    /// </summary>
    void ColExit(string tag)
    {
        CheckCollisions();

        if (_colliding)
        {
            return;
        }

        switch (tag)
        {
            case "Ground":
                break;
            case "Thing":
                BodyExit();
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the dragon's kill plane kills; the penalty box and other triggers do not.
        if (collision.gameObject.tag == "KillPlane")
        {
            DeathCrashHandler.Die();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var tag = collision.gameObject.tag;
        TriggerExit(tag);
    }

    /// <summary>
    /// Only leaving the penalty box has an effect.
    /// </summary>
    void TriggerExit(string tag)
    {
        switch (tag)
        {
            case "PenaltyBox":
                PenaltyBoxExit();
                break;
            default:
                break;
        }
    }

    private void OnParticleCollision(GameObject other)
    {
        var tag = other.tag;
        Vector3 particlePos = other.transform.position;

        PerformParticleCollision(tag, particlePos);
    }

    public void OnNetworkParticleCollision(string tag, Vector3 particlePos)
    {
        PerformParticleCollision(tag, particlePos);
    }

    /// <summary>
    /// Death bumps are ignored once the player is dead.
    /// </summary>
    private void PerformParticleCollision(string tag, Vector3 particlePos)
    {
        switch (tag)
        {
            case "DeathBump":
                if (!_currState.Dead)
                {
                    BumpedByDeath(particlePos);
                }
                break;
            default:
                break;
        }
    }

    private void PenaltyBoxExit()
    {
        PerformPenaltyBoxExit();
    }

    public void NetworkPenaltyBoxExit()
    {
        PerformPenaltyBoxExit();
    }

    /// <summary>
    /// Enables inputs and returns to Neutral, except when stunned; in that case a running
    /// StunnedTimer returns to Neutral later.
    /// </summary>
    private void PerformPenaltyBoxExit()
    {
        if (_currState.Type != EPlayerState.Stunned)
        {
            ChangeStates(EPlayerState.Neutral);
        }

        AllowInputs = true;
    }

    /// <summary>
    /// A "Thing"-tagged body without a Thing component leaves OtherThing null, so no bump can start
    /// from it.
    /// </summary>
    void BodyEnter(GameObject gameObject)
    {
        OtherThing = gameObject.GetComponent<Thing>();
    }

    void BodyExit()
    {
        OtherThing = null;
    }

    /// <summary>
    /// Every ground contact fires the Land trigger. Touching ground mid-dash ends the dash as a
    /// whiff, with a shake and the hard landing sound.
    /// </summary>
    void GroundEnter(Vector2 velocity)
    {
        Animator.SetTrigger("Land");

        if (IsDashing)
        {
            CancelDash(false);
            ScreenShake.Instance.SetShake(Stats.GroundDashShake);
            PlaySound(HardLandSound);
        }
        else
        {
            PlaySound(LandSound);
        }

        if (_bumped)
        {
            float newVelocity = Velocity.x;
            // On landing after a knockback, horizontal speed is changed by the impact's vertical
            // relative speed times MotionUtil.NormalizedDiagonal and vertical speed is zeroed.
            float slow = (velocity.y * MotionUtil.NormalizedDiagonal);

            // A zero x speed takes the left branch and subtracts slow. Because the branch follows
            // the direction of travel, the same slow value changes speed in mirrored ways for
            // rightward and leftward movement.
            if(newVelocity > 0)
            {
                //player moving right
                newVelocity = newVelocity + slow;
            }
            else
            {
                //player moving left
                newVelocity = newVelocity - slow;
            }

            Velocity = new Vector2(newVelocity, 0);
        }
        LandFX.Play();
    }

    public void OnDeath()
    {
        PerformDeath();
    }

    /// <summary>
    /// Dead is entered first, and velocity is zeroed. ResetBehaviour then restores gravity, clears
    /// the motion flags and calls StopAllRoutines on the handler, and the death event and sounds
    /// follow.
    /// </summary>
    private void PerformDeath()
    {
        ChangeStates(EPlayerState.Dead);
        Velocity = Vector2.zero;
        Rumble(Stats.DeathRumble);
        StunnedFX.Stop();
        ResetBehaviour();
        PlayerDeathEvent.Raise();
        PlaySound(DeathSound);
        PlaySound(HurtSound);
    }

    /// <summary>
    /// Shared cleanup for knockback and death: normal gravity, all motion flags cleared, the jump
    /// ended with an Idle trigger, and handler routines stopped. It does not change state.
    /// </summary>
    private void ResetBehaviour()
    {
        SetGravity(_defaultGravity);

        IsDashing = false;
        _bumped = false;
        _coolingDown = false;

        JumpEnded();
        CoroutineHandler.StopAllRoutines();
    }

    public void SetController(EPlayer player)
    {
        Player = player;
    }

    void PlaySound(SoundScriptable sound)
    {
        AudioManager.Instance.Play(sound, PitchModifier);
    }
}

/// <summary>
/// Binds a scene object to a player by copying the controller and its Player value; subclasses can
/// override SetPlayer to do more.
/// </summary>
public class PlayerObject : MonoBehaviour
{
    public PlayerController PlayerController;

    public EPlayer Player;
    public string DefaultLayer;

    public virtual void SetPlayer(PlayerController playerController)
    {
        PlayerController = playerController;
        Player = playerController.Player;
    }
}
