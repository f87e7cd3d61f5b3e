/*
 * Keeps a list of registered listeners and, when raised, calls OnEventRaised on each one, walking
 * the list from the end. Listeners add and remove themselves through the register methods.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EventScriptable", menuName = "Custom/EventScriptable", order = 1)]
public class GameEvent : ScriptableObject
{
    private List<GameEventListener> listeners = new List<GameEventListener>();

    public virtual void Raise()
    {
        // Going from the last index down lets a listener unregister itself during its callback
        // without the next listener being skipped.
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            Raise(listeners[i]);
        }
    }

    public virtual void Raise(GameEventListener listener)
    {
        listener.OnEventRaised();
    }

    public void RegisterListener(GameEventListener listener)
    {
        listeners.Add(listener);
    }

    public void UnregisterListener(GameEventListener listener)
    {
        listeners.Remove(listener);
    }

}
