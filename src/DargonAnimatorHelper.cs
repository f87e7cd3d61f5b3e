using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the dragon hazard: waits, plays the enter animation, then starts fire particles and later
/// enables the kill plane.
/// </summary>
public class DargonAnimatorHelper : MonoBehaviour
    {
    public float SecondsUntilDargonEnters;
    public float SecondsUntilDargonFire;
    public float SecondsUntilDargonKill;
    public Animator DargonAnimator;
    public ParticleSystem FireParticles;
    public SoundScriptable DragonRoarSound;
    public SoundScriptable FireSound;

    [HideInInspector]
    public Coroutine WaitUntilEnterCoroutine;
    BoxCollider2D _killPlane;
    AudioSource _fireSound;

    // Start is called before the first frame update
    public void Start()
        {
        WaitUntilEnterCoroutine = StartCoroutine(WaitUntilDargonEnters());
        _killPlane = GetComponentInChildren<BoxCollider2D>();
        }

    public void TriggerDargonEnter()
        {
        DargonAnimator.SetTrigger("Enter");
        }

    public void ResetDargon()
        {
        if (FireSound != null)
            AudioManager.Instance.Stop(_fireSound);
        // Disabling the kill plane first stops a reset dragon from still killing before it
        // re-enters.
        _killPlane.enabled = false;
        DargonAnimator.SetTrigger("Hide");
        FireParticles.Stop();
        FireParticles.Clear();
        // Ends the pending entry countdown and fire, then restarts the entry countdown, so every
        // reset leads to one entrance after SecondsUntilDargonEnters.
        StopAllCoroutines();
        WaitUntilEnterCoroutine = StartCoroutine(WaitUntilDargonEnters());
        }

    //Event Called at complete of Enter animation
    public void OnEnterComplete()
        {
        StartCoroutine(WaitUntilFire());
        }

    IEnumerator WaitUntilDargonEnters()
        {
        yield return new WaitForSeconds(SecondsUntilDargonEnters);
        TriggerDargonEnter();
        }

    IEnumerator WaitUntilFire()
        {
        yield return new WaitForSeconds(SecondsUntilDargonFire);

        FireParticles.Play();
        AudioManager.Instance.Play(FireSound, out _fireSound);

        yield return new WaitForSeconds(SecondsUntilDargonKill);
        _killPlane.enabled = true;
        }

    //Even Called during Enter animation
    public void PlayDragonSound()
        {
        AudioManager.Instance.Play(DragonRoarSound);
        }
    }
