/*
 * Opens and closes a door animation with sounds, making the given player's collider a trigger
 * while the door is open so it passes through. The _open flag makes repeated Open or Close calls
 * do nothing, and Close restores the collider saved by Open.
 */
using UnityEngine;

public class TrapDoor : MonoBehaviour
{
    public Animator Animator;
    Collider2D _playerCollider;
    public SoundScriptable DoorOpen;
    public SoundScriptable DoorClose;
    bool _open;

    public void Open(Collider2D player)
    {
        if(_open)
        {
            return;
        }
        _open = true;

        _playerCollider = player;

        _playerCollider.isTrigger = true;

        AudioManager.Instance.Play(DoorOpen, 0f);
        Animator.ResetTrigger("Close");
        Animator.SetTrigger("Open");
    }

    public void Close()
    {
        if(!_open)
        {
            return;
        }
        _open = false;

        _playerCollider.isTrigger = false;

        Animator.ResetTrigger("Open");
        Animator.SetTrigger("Close");

        AudioManager.Instance.Play(DoorClose, 0f);

    }
}
