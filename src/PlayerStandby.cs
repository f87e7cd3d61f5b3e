/*
 * Idle player state whose entry stops the stun effect and whose exit clears the Dead flag, leaving
 * input unhandled.
 */
using InControl;
using UnityEngine;

public class PlayerStandby : PlayerState
{
    // constructor
    public PlayerStandby(PlayerController playerController, MotionController controller, EPlayerState type)
        : base(playerController, controller, type)
    {

    }
    public override void Enter()
    {
        MotionController.StunnedFX.Stop();
    }
    public override void Exit(EPlayerState toState)
    {
        // Cleared on every exit, whatever the target state is.
        Dead = false;
    }
    public override void HandleInputs()
    {
    }
}
