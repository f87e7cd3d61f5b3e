/*
 * Shows a crash or death sprite, clears or resets the ThingManager and plays the matching sound if
 * one is set. After WaitTime it resets the dragon helper, returns the player to the position
 * recorded in Start and clears the sprite. The O and P keys call Crash and Die directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathCrashHandler : MonoBehaviour
{
    public float WaitTime;

    public Sprite CrashSprite;
    public Sprite DeathSprite;

    public SoundScriptable CrashSound;
    public SoundScriptable DeathSound;
    public ThingManager ThingManager;
    public DargonAnimatorHelper DargonAnimatorHelper;
    public Transform PlayerTransform;

    private Vector3 _initialPlayerPosition;
    private SpriteRenderer _mySpriteRenderer;

    public void Start()
    {
        // Recorded once, so every reset returns the player to where it stood when this component
        // started.
        _initialPlayerPosition = PlayerTransform.position;
        _mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            Crash();
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            Die();
        }
    }

    public void Crash()
    {
        _mySpriteRenderer.sprite = CrashSprite;

        ThingManager.ClearAllThings();

        if (CrashSound != null)
        {
            AudioManager.Instance.Play(CrashSound);
        }

        StartCoroutine(WaitRoutine());
    }

    public void Die()
    {
        _mySpriteRenderer.sprite = DeathSprite;

        ThingManager.ResetManager();
    
        if (DeathSound != null)
        {
            AudioManager.Instance.Play(DeathSound);
        }
        
        // StartCoroutine cannot run on an inactive GameObject, so Die starts the reset only while
        // this object is active.
        if (gameObject.activeSelf)
        {
            StartCoroutine(WaitRoutine());
        }
    }

    private IEnumerator WaitRoutine()
    {
        // The helper's pending WaitUntilEnterCoroutine is stopped through the helper before the
        // wait, so it does not keep running across the reset.
        DargonAnimatorHelper.StopCoroutine(DargonAnimatorHelper.WaitUntilEnterCoroutine);
        yield return new WaitForSeconds(WaitTime);
        DargonAnimatorHelper.ResetDargon();
        PlayerTransform.position = _initialPlayerPosition;
        // A null sprite makes the renderer draw nothing until the next crash or death.
        _mySpriteRenderer.sprite = null;
    }
}
