/*
 * Runs the dash-cooldown state. A human player can jump, cut a jump short and move, while the AI,
 * once AllowInputs is set, acts on countdown timers drawn from GetAIActionTime. Dashing is
 * impossible here because PerformDash needs Neutral.
 */
using UnityEngine;

public class PlayerDashCooldown : PlayerState
{
    float JumpFrequency;
    float jumpTime;

    float JumpHeightFrequency;
    float jumpHeightTime;

    float MoveFrequency;
    float moveTime;

    float MoveDurationFrequency;
    float moveDurationTime;

    /// <summary>
    /// Frequencies are read once here, so Stats must already be assigned when
    /// InitializePlayerStates runs, and later changes to Stats are not seen.
    /// </summary>
    public PlayerDashCooldown(PlayerController playerController, MotionController controller, EPlayerState type) : base (playerController, controller, type)
    {
        JumpFrequency = controller.Stats.JumpFrequency;
        JumpHeightFrequency = controller.Stats.JumpHeightFrequency;
        MoveFrequency = controller.Stats.MoveFrequency;
        MoveDurationFrequency = controller.Stats.MoveDurationFrequency;
    }

    /// <summary>
    /// A coin flip makes the AI jump on its first update half the time, and moveTime 0 makes it
    /// start moving at once. jumpHeightTime is not reset, so it carries over between visits.
    /// </summary>
    public override void Enter()
    {
        bool doesJump = Random.value < 0.5f;
        jumpTime = doesJump ? 0 : GetAIActionTime(JumpFrequency);
        moveTime = 0;
        moveDurationTime = GetAIActionTime(MoveDurationFrequency);
    }

    public override void Exit(EPlayerState toState)
    {
        
    }

    public override void HandleInputs()
    {
        if (GetButtonDown("Jump"))
        {
            Jump();
        }

        if (GetButtonUp("Jump"))
        {
            ReleaseJump();
        }
    }

    public override void HandleInputsAI()
    {
        if (!MotionController.AllowInputs)
        {
            return;
        }

        // While jumpTime counts down, a separate jumpHeightTime timer fires ReleaseJump when it
        // lapses, cutting the jump short. When jumpTime lapses it is redrawn and Jump is tried,
        // which does nothing unless the player is grounded.
        if(jumpTime > 0)
        {
            jumpTime -= Time.deltaTime;

            if(jumpHeightTime > 0)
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
    }

    public override void HandlePhysicsInputs()
    {
        Move(GetAxis("StickX"));
    }

    public override void HandlePhysicsInputsAI()
    {
        if (!MotionController.AllowInputs)
        {
            return;
        }

        // Cycles through a wait of moveTime, a move toward the target lasting moveDurationTime,
        // and then a redraw of both timers.
        if (moveTime > 0)
        {
            moveTime -= Time.deltaTime;
        }
        else if(moveDurationTime > 0)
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
