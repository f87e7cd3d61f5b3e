using UnityEngine;

/// <summary>
/// Tunable values for movement, input, dash, bump, stun, hit pause and AI timing, shared by every
/// state that reads it.
/// </summary>
[CreateAssetMenu(fileName = "PlayerStatesScriptable", menuName = "Custom/PlayerStats", order = 1)]
public class PlayerStatsScriptable : ScriptableObject
{
    public float Speed;                         // Speed of a player when moving
    /// <summary>
    /// Axis magnitudes below this are treated as zero.
    /// </summary>
    public float LowerDeadZone = 0.2f;          // Lower deadzone for controlling player mobility
    /// <summary>
    /// Axis magnitudes above this snap to ±1; at 1 an axis never snaps.
    /// </summary>
    public float UpperDeadZone = 1f;            // Upper deadzone for controller player mobility
    
    [Header("RumbleControllers")]               
    public bool EnableRumble;                           // Toggle for rumbling effects
    public float RumbleDuration = 0.1f;                 // How long the rumble effect should last
    public float BumpRumble;                            // How strong the rumble effect is on bumping
    public float DeathRumble;                           // How strong the rumble effect is on dying
    
    [Header("Jumping")] 
    public float JumpForceMax;                  // The maximum jump force of the player
    public float JumpForceMin;                  // The minimum jump force of the player
    
    [Header("Dashing")]                         
    public float DashCooldown;                  // How long to wait on dash cooldown when succeeding a dash
    public float WhiffedDashCooldown;           // How long to wait on dash cooldown when whiffing a dash
    public float DashDiveForce;                 // how strong the dash is in mid-air
    public float DashDuration;                  // How long the dash lasts
    public float DashForce = 2500f;             // The general strength of the dash
    public float GroundDashShake;               // How strong the screen shake is when surface-dashing
    
    [Header("Pushing")]                         
    public bool ManualPushing = false;          // Whether you can push manually or not without dashing
    public float PushPower = 0.8f;              // How strong the manual dash is
    
    [Header("Hit Pause Attack")]                
    public bool HitPauseFade = true;            // Whether or nit the hit pause fades in
    public bool HitPauseAlways = false;         // Whether the hit pause happens all the time
    public bool HitPauseOnCollision = false;    // Whether the hit pause happens on collisions
    public float HitPauseDuration = 0.1f;       // How long the hit pause lasts
    public float HitPauseSlow = 0.1f;           // at what time scale the timescale is
    public float HitPauseShake;                 // Strength of the hit pause screen shake
    
    [Header("Stunned")]                         
    public float SlowPercentWhileStunned;       // movement percentage while stunned
    
    [Header("Bumped/Stunned")]                  
    public float BumpForce;                     // Strength of bumping while not stunned
    public float BumpCollisionForce;            // Strength of bumping on collisions
    public float BumpedDuration = 0.25f;        // How long the bumped lasts for
    public float StunDuration = 0.25f;          // How long a stun lasts for
    public float DeathBumpForce;                // Strength of the bump on death
    public float DeathStunDuration = 1f;        // How long the death stunned lasts for
    public float BumpUpForceMultiplier = 1.5f;  // How much to multiply the lift off when bumpe, by an enemy
    public float BumpShake;                     // Strength of the bump screen shake
    
    
    /// <summary>
    /// Each value is a centre time; GetAIActionTime picks uniformly between half and one and a half
    /// times it.
    /// </summary>
    [Header("AI Frequency (seconds)")]
    public float DashFrequency;                 // How frequently to dash
    public float JumpFrequency;                 // How frequently to jump
    /// <summary>
    /// Sets how often the AI releases a held jump early, which makes its jumps shorter.
    /// </summary>
    public float JumpHeightFrequency;           // How frequently to jump smaller/higher
    public float MoveFrequency;                 // How frequently to move
    public float MoveDurationFrequency;         // How long to move for
    public float MinimumDistance;               // Minimum distance between each AI
}
