/*
 * Drives a player in normal play. For a human it turns button presses into dash, jump and jump
 * release, and the stick into movement and crouching. For an AI it runs countdown timers seeded
 * from the player stats, so jumps, jump cut-offs, dashes and bursts of movement happen at
 * randomized intervals. Enter randomizes those timers and Exit ends any jump and crouch.
 */
using UnityEngine;

public class PlayerNeutral : PlayerState
{
    /// <summary>
    /// These are copied from the stats once, in the constructor, so later edits to the stats asset
    /// do not reach an existing state.
    /// </summary>
    private float JumpFrequency;
    private float jumpTime;
    private float JumpHeightFrequency;
    private float jumpHeightTime;
    
    private float DashFrequency;
    private float dashTime;

    private float MoveFrequency;
    private float moveTime;
    private float MoveDurationFrequency;
    private float moveDurationTime;

    public PlayerNeutral(PlayerController playerController, MotionController controller, EPlayerState type): 
        base(playerController, controller, type)
    {
        JumpFrequency = controller.Stats.JumpFrequency;
        JumpHeightFrequency = controller.Stats.JumpHeightFrequency;
        DashFrequency = controller.Stats.DashFrequency;
        MoveFrequency = controller.Stats.MoveFrequency;
        MoveDurationFrequency = controller.Stats.MoveDurationFrequency;
    }

    public override void Enter()
    {
        // Half the time the jump timer starts at zero, so the AI jumps on its first update;
        // otherwise it waits a random interval first.
        var doneInitialJump = Random.value < 0.5f;
        jumpTime = doneInitialJump ? 0 : GetAIActionTime(JumpFrequency);

        var doneInitialDash = Random.value < 0.5f;
        dashTime = doneInitialDash ? 0 : GetAIActionTime(DashFrequency);
        
        moveTime = 0;
        moveDurationTime = GetAIActionTime(MoveDurationFrequency);
    }

    public override void Exit(EPlayerState toState)
    {
        // This ends a held jump and clears crouching, so neither carries over into the next state.
        MotionController.JumpEnded();
        MotionController.SetCrouching(false);
    }
    
    public override void HandleInputs()
    {
        if (!MotionController.AllowInputs) return;
        
        if (GetButtonDown("Dash")) Dash();
        if (GetButtonDown("Jump")) Jump();
        if (GetButtonUp("Jump")) ReleaseJump();
    }

    public override void HandleInputsAI()
    {
        if (!MotionController.AllowInputs) return;
        
        // While the jump countdown runs, each expiry of jumpHeightTime releases the jump early,
        // which varies jump height. When the countdown reaches zero, a new jump starts. For
        // example, a JumpFrequency of 2 schedules the next jump 1 to 3 s later. jumpHeightTime is
        // not reset in Enter, so it can start at zero and release on the first countdown frame.
        if (jumpTime > 0)
        {
            jumpTime -= Time.deltaTime;
            if (jumpHeightTime > 0)
            {
                jumpHeightTime -= Time.deltaTime;
            }
            else
            {
                jumpHeightTime = GetAIActionTime(JumpHeightFrequency);
                ReleaseJump();
            }
        }
        else
        {
            jumpTime = GetAIActionTime(JumpFrequency);
            Jump();
        }

        if (dashTime > 0)
        {
            dashTime -= Time.deltaTime;
        }
        else
        {
            dashTime = GetAIActionTime(DashFrequency);
            AIDash();
        }
    }

    public override void HandlePhysicsInputs()
    {
        if (!MotionController.AllowInputs) return;
        
        Move(GetAxis("StickX"));
        Crouch(GetAxis("StickY") < 0);
    }
    
    /// <summary>
    /// The AI waits out moveTime, then moves on every physics step until moveDurationTime runs out,
    /// and then both timers are reseeded. Because Enter sets moveTime to 0, movement begins at
    /// once. In FixedUpdate, Time.deltaTime gives the fixed step.
    /// </summary>
    public override void HandlePhysicsInputsAI()
    {
        if (!MotionController.AllowInputs) return;
        
        if (moveTime > 0) moveTime -= Time.deltaTime;
        else
        {
            if (moveDurationTime > 0)
            {
                moveDurationTime -= Time.deltaTime;
                AIMove();
            }
            else
            {
                moveDurationTime = GetAIActionTime(MoveDurationFrequency);
                moveTime = GetAIActionTime(MoveFrequency);
            }
        }
    }
}
