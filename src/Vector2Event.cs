/*
 * Serializable UnityEvent subclass that passes a Vector2, so it can be set up in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Vector2Event : UnityEvent<Vector2>
{
}
