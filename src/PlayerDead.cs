/*
 * Player state that sets the inherited Dead flag on entry; Exit clears the flag only when moving
 * to a state other than Dead, so a Dead-to-Dead change keeps it set.
 */
using InControl;
using UnityEngine;

public class PlayerDead : PlayerState
{
    public PlayerDead(PlayerController playerController, MotionController controller, EPlayerState type) : base(playerController, controller, type)
    {
    }

    public override void Enter()
    {
        Dead = true;
    }

    public override void Exit(EPlayerState toState)
    {
        if (toState != EPlayerState.Dead)
        {
            Dead = false;
        }
    }

    public override void HandleInputs()
    {
    }
}
