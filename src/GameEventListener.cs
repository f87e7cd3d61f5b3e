/*
 * Registers with its GameEvent while enabled, unregisters when disabled, and invokes Response on
 * each OnEventRaised call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameEventListener : MonoBehaviour
{
    public GameEvent Event;
    public UnityEvent Response;

    private void OnEnable()
    {
      Event.RegisterListener(this);
    }

    private void OnDisable()
    {
      Event.UnregisterListener(this);
    }

    public void OnEventRaised()
    {
        Response.Invoke();
    }
}
