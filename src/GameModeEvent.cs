/*
 * UnityEvent subclass whose listeners receive an EGameMode value.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameModeEvent : UnityEvent<EGameMode>
{
}
