/*
 * Player state that plays the motion controller's stunned particle effect on entry; exit and both
 * input handlers do nothing.
 */
using InControl;
using UnityEngine;

public class PlayerBumped : PlayerState
{
    public PlayerBumped(PlayerController playerController, MotionController controller, EPlayerState type) : base(playerController, controller, type)
    {
    }

    public override void Enter()
    {
        MotionController.StunnedFX.Play();
    }

    public override void Exit(EPlayerState toState)
    {
    }

    public override void HandleInputs()
    {
    }

    public override void HandlePhysicsInputs()
    {
    }
}
