/*
 * Player state while stunned. Stun effects play on Enter and stop on Exit. A human player can only
 * move sideways with the stunned flag set. An AI uses the same wait-then-move timers as the
 * neutral state, passing the stunned flag to AIMove.
 */
using UnityEngine;

public class PlayerStunned : PlayerState
{
    private float MoveFrequency;
    private float moveTime;
    private float MoveDurationFrequency;
    private float moveDurationTime;
    
    public PlayerStunned(PlayerController playerController, MotionController controller, EPlayerState type):
        base(playerController, controller, type)
    {
        MoveFrequency = controller.Stats.MoveFrequency;
        MoveDurationFrequency = controller.Stats.MoveDurationFrequency;
    }

    public override void Enter()
    {
        MotionController.StunnedFX.Play();
        
        // moveTime of 0 makes the AI start moving at once, for a random duration around
        // MoveDurationFrequency.
        moveTime = 0;
        moveDurationTime = GetAIActionTime(MoveDurationFrequency);
    }

    public override void Exit(EPlayerState toState)
    {
        MotionController.StunnedFX.Stop();
    }

    /// <summary>
    /// Buttons are ignored while stunned, so there is no jump or dash.
    /// </summary>
    public override void HandleInputs(){}

    /// <summary>
    /// Unlike the AI path, this does not check AllowInputs.
    /// </summary>
    public override void HandlePhysicsInputs()
    {
        Move(GetAxis("StickX"), true);
    }
    
    public override void HandlePhysicsInputsAI()
    {
        if (!MotionController.AllowInputs) return;
        
        if (moveTime > 0) moveTime -= Time.deltaTime;
        else
        {
            if (moveDurationTime > 0)
            {
                moveDurationTime -= Time.deltaTime;
                AIMove(true);
            }
            else
            {
                moveDurationTime = GetAIActionTime(MoveDurationFrequency);
                moveTime = GetAIActionTime(MoveFrequency);
            }
        }
    }
}
