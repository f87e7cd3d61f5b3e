/*
 * Player state that shows the motion controller's dash trail while active: Enter enables the
 * trail, Exit disables it whatever the next state is, and inputs are ignored.
 */
using InControl;
using UnityEngine;

public class PlayerDashing : PlayerState
{
    public PlayerDashing(PlayerController playerController, MotionController controller, EPlayerState type) : base(playerController, controller, type)
    {
    }

    public override void Enter()
    {
        MotionController.DashTrail.EnableTrail();
    }

    public override void Exit(EPlayerState toState)
    {
        MotionController.DashTrail.DisableTrail();
    }

    public override void HandleInputs()
    {

    }
}
