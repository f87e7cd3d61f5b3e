/*
 * Defines the player state enum and a table that turns a state's name back into its value.
 */
using System.Collections.Generic;
using UnityEngine;

public enum EPlayerState { Standby, Neutral, Dashing, DashCooldown, Dead, Stunned, Bumped, Crouching }
internal static class PlayerStateReference
{
    /// <summary>
    /// Keys come from ToString, so they match the enum names exactly, e.g. "Dashing" gives
    /// EPlayerState.Dashing. The default comparer makes lookups case-sensitive.
    /// </summary>
    public static Dictionary<string, EPlayerState> PlayerStateByKey = new Dictionary<string, EPlayerState>
    {
        {EPlayerState.Standby.ToString(), EPlayerState.Standby},
        {EPlayerState.Neutral.ToString(), EPlayerState.Neutral},
        {EPlayerState.Dashing.ToString(), EPlayerState.Dashing},
        {EPlayerState.DashCooldown.ToString(), EPlayerState.DashCooldown},
        {EPlayerState.Dead.ToString(), EPlayerState.Dead},
        {EPlayerState.Stunned.ToString(), EPlayerState.Stunned},
        {EPlayerState.Bumped.ToString(), EPlayerState.Bumped}
    };
}
