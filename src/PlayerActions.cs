/*
 * Defines one InControl action set per player: six named buttons and two axes built from opposite
 * button pairs. AxisByName finds those axes under "StickX" and "StickY". InputController adds the
 * keyboard bindings to the buttons.
 */
using System.Collections.Generic;
using InControl;

public class PlayerActions : PlayerActionSet
{
    public PlayerAction Left;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerAction Right;

    public PlayerAction Jump;
    public PlayerAction Dash;
    
    public PlayerOneAxisAction MoveX;
    public PlayerOneAxisAction MoveY;
    public PlayerOneAxisAction MoveAny;

    public Dictionary<string, PlayerOneAxisAction> AxisByName;

    public PlayerActions()
    {
        Left = CreatePlayerAction("Left");
        Right = CreatePlayerAction("Right");
        Up = CreatePlayerAction("Up");
        Down = CreatePlayerAction("Down");
        Jump = CreatePlayerAction("Jump");
        Dash = CreatePlayerAction("Dash");

        // The negative side is passed first, so Right and Up give positive values on MoveX and
        // MoveY.
        MoveX = CreateOneAxisPlayerAction(Left, Right);
        MoveY = CreateOneAxisPlayerAction(Down, Up);

        AxisByName = new Dictionary<string, PlayerOneAxisAction>
        {
            {"StickX", MoveX},
            {"StickY", MoveY}
        };

    }
}
