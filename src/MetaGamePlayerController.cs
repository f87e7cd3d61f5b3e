/*
 * Shows a line of speech one character at a time over TextWriteDuration seconds. Meanwhile it
 * plays talk sounds at random pitch and switches the character's animator between talking and
 * idle. SayThing first calls ShutTheHellUp, so a new line replaces whatever was being said; that
 * method stops both coroutines and clears the text.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MetaGamePlayerController : MonoBehaviour
    {
    public float TextWriteDuration = 2f;
    public float TalkInterval = 0.25f;
    public float PitchMax = 0.5f;
    public float PitchMin;
    public Animator CharacterAnimator;

    Coroutine _sayThingRoutine;
    Coroutine _talkSoundsRoutine;
    public TextMeshProUGUI Text;

    public SoundScriptable TalkSound;

    private void Update()
        {
        // The H key triggers a fixed sample line.
        if (Input.GetKeyDown(KeyCode.H))
            SayThing("This is a thing to say! I'm the one saying it!");
        }

    /// <summary>
    /// Call this to make players character say a thing
    /// </summary>
    /// <param name="text"></param>
    public void SayThing(string text)
        {
        ShutTheHellUp();
        _sayThingRoutine = StartCoroutine(SayThingRoutine(text, TextWriteDuration));
        _talkSoundsRoutine = StartCoroutine(TalkSounds(TextWriteDuration));
        CharacterAnimator.SetTrigger("Talking");
        }

    IEnumerator SayThingRoutine(string thingToSay, float duration)
        {
        string textToWrite = string.Empty;
        // Example: 20 characters over 2 seconds wait 0.1 seconds each.
        float intervalPerChar = duration / thingToSay.Length;

        for (int i = 0; i < thingToSay.Length; i++)
            {
            textToWrite += thingToSay[i];
            Text.text = textToWrite;
            yield return new WaitForSeconds(intervalPerChar);
            }
        CharacterAnimator.SetTrigger("Idle");
        }

    IEnumerator TalkSounds(float duration)
        {
        float time = Time.time;
        // Plays a sound every TalkInterval, about 9 plays for 2 seconds at 0.25, each given a
        // random pitch modifier between PitchMin and PitchMax.
        while (Time.time <= time + duration)
            {
            AudioManager.Instance.Play(TalkSound, Random.Range(PitchMin, PitchMax));
            yield return new WaitForSeconds(TalkInterval);
            }
        }

    public void ShutTheHellUp()
        {
        if(_sayThingRoutine != null)
            {
            StopCoroutine(_sayThingRoutine);
            Text.text = string.Empty;
            }
        if (_talkSoundsRoutine != null)
            {
            StopCoroutine(_talkSoundsRoutine);
            }
        CharacterAnimator.SetTrigger("Idle");
        }
    }
