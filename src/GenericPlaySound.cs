/*
 * Plays the assigned sound through the shared AudioManager when PlaySound is called.
 */
using UnityEngine;
public class GenericPlaySound : MonoBehaviour
{
    public SoundScriptable Sound;
    public void PlaySound()
    {
        AudioManager.Instance.Play(Sound, 0f);
    }
}
