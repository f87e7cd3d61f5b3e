/*
 * Raises PlayerOutEvent whenever a collider tagged "Player" leaves this trigger area.
 */
using UnityEngine;

public class PenaltyBox : MonoBehaviour
{
    public GameEvent PlayerOutEvent;
    public void PlayerOut()
    {
        PlayerOutEvent.Raise();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "Player")
        {
            PlayerOut();
        }

    }
}
