/*
 * Base class for player states. Update and FixedUpdate route each frame either to the human
 * handlers or to the AI handlers, depending on MotionController.IsAI, and subclasses override only
 * those handlers. Action helpers forward to MotionController. Input reads use the player's device
 * mapping from InputController when a device is present, and the player's default actions
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;

[Serializable]
public class PlayerState
{
    protected PlayerController PlayerController;
    protected MotionController MotionController;
    protected PlayerStatsScriptable Stats;

    public bool Dead;
    public EPlayerState Type;
    
    /// <summary>
    /// motionController must not be null, because Stats is read from it here.
    /// </summary>
    public PlayerState(PlayerController playerController, MotionController motionController, EPlayerState type)
    {
        PlayerController = playerController;
        MotionController = motionController;
        Stats = motionController.Stats;
        Type = type;
    }

    public virtual void Enter(){}

    public virtual void Exit(EPlayerState toState){}

    public virtual void Update()
    {
        if (MotionController.IsAI) HandleInputsAI();
        else                       HandleInputs();
    }

    public virtual void HandleNetworkInputs() { }

    public virtual void HandleInputsAI() { }
    
    public virtual void FixedUpdate()
    {
        if (MotionController.IsAI) HandlePhysicsInputsAI();
        else                       HandlePhysicsInputs();
    }

    public virtual void HandleInputs() { }

    public virtual void HandlePhysicsInputs() { }
    
    public virtual void HandlePhysicsInputsAI() { }

    protected virtual void Jump()
    {
        MotionController.Jump();
    }

    protected virtual void ReleaseJump()
    {
        MotionController.ReleaseJump();
    }

    protected virtual void Dash()
    {
        // The dash direction comes from both stick axes after the dead zones are applied, so a
        // small tilt counts as 0 on that axis.
        MotionController.Dash(new Vector2(GetAxis("StickX"), GetAxis("StickY")));
    }

    protected virtual void AIDash()
    {
        MotionController.AIDash(false);
    }

    protected virtual void Move(float horizontal, bool stunned = false)
    {
        MotionController.MoveHorizontal(horizontal, stunned);
    }

    protected virtual void AIMove(bool stunned = false)
    {
        MotionController.AIMove(stunned);
    }

    protected virtual void Crouch(bool crouch)
    {
        MotionController.SetCrouching(crouch);
    }



    #region Inputs

    /// <summary>
    /// A reading above UpperDeadZone snaps to -1 or 1, and one below LowerDeadZone becomes 0. With
    /// the defaults of 0.2 and 1, an input of 0.15 gives 0 and 0.5 stays 0.5. With UpperDeadZone
    /// set to 0.9, an input of -0.95 gives -1.
    /// </summary>
    protected float GetAxis(string axis)
    {
        float value = 0f;
        
        if (MotionController.Device != null)
        {
            value = GetInputAxis(axis);
        }
        else
        {
            value = DefaultActions.AxisByName[axis];
        }
        
        if (Mathf.Abs(value) > Stats.UpperDeadZone) value = value < 0 ? -1 : 1;
        else if (Mathf.Abs(value) < Stats.LowerDeadZone) value = 0;

        return value;
    }

    protected bool GetButtonDown(string button)
    {
        if (MotionController.Device != null)
        {
            // GetInput returns the first control mapped to the action that changed this frame.
            // When none changed it returns null, and the result is false.
            return GetInput(button) != null && GetInput(button).WasPressed;
        }
        else
        {
            return DefaultActions.GetPlayerActionByName(button).WasPressed;
        }
    }
    
    protected bool GetButtonUp(string button)
    {
        if (MotionController.Device != null)
        {
            return GetInput(button) != null && GetInput(button).WasReleased;
        }
        else
        {
            return DefaultActions.GetPlayerActionByName(button).WasReleased;
        }
    }

    private InputControl GetInput(string input)
    {
        return InputActions[input].FirstOrDefault(x => x.HasChanged);
    }

    private InputControl GetInputAxis(string input)
    {
        // If no mapped control is pressed, the first control is read, so the mapping for each axis
        // must have at least one entry.
        return InputActions[input].FirstOrDefault(x => x.IsPressed) ?? InputActions[input][0];
    }

    /// <summary>
    /// Both properties are looked up again on every access, keyed by the player's index.
    /// </summary>
    private PlayerActions DefaultActions => InputController.Instance.GetDefaultAction((int) MotionController.Player);

    private Dictionary<string, InputControl[]> InputActions => 
        InputController.Instance.GetInputActions((int) MotionController.Player);

    #endregion

    #region Transitions

    protected virtual void ChangeState(EPlayerState state)
    {
        MotionController.ChangeStates(state);
    }
    
    #endregion
    
    #region AI
    
    /// <summary>
    /// The result is uniform between half and one and a half times frequency. A frequency of 2
    /// gives 1 to 3 s, and a frequency of 0 always gives 0.
    /// </summary>
    protected float GetAIActionTime(float frequency)
    {
        return UnityEngine.Random.Range(frequency * 0.5f, frequency * 1.5f);
    }
    
    #endregion
}
