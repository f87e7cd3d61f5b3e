/*
 * Drives a fighter's eye sprite and the local x of this object. SetEyes picks a sprite per
 * EPlayerState and starts the blink loop only for Neutral, stopping it otherwise; the blink
 * coroutine shows the blinking sprite briefly, returns to normal and restarts itself after a
 * random wait. ShiftEyes slides the local x toward a side over ShiftEyesTime, replacing any shift
 * in progress.
 */
using System;
using UnityEngine;

public class EyeController : MonoBehaviour
{
    public SpriteRenderer Eyes;
    public Sprite EyesNormal;
    public Sprite EyesDashing;
    public Sprite EyesCrouching;
    public Sprite EyesBumped;
    public Sprite EyesStunned;
    public Sprite EyesBlinking;
    Coroutine _blinkRoutine;
    public float MinBlinkTime = 0.5f, MaxBlinkTime = 2.0f;
    public float BlinkDuration = 0.1f;
    public float ShiftEyesTime;
    public float EyesRightX;
    public float EyesLeftX;
    Coroutine _shiftEyesRoutine;

    public void StartBlinking()
    {
        // Stopping first keeps at most one blink loop tracked in _blinkRoutine.
        StopBlinking();
        _blinkRoutine = StartCoroutine(BlinkRoutine());
    }

    public void StopBlinking()
    {
        if (_blinkRoutine != null)
        {
            StopCoroutine(_blinkRoutine);
            _blinkRoutine = null;
        }
    }
    public Vector2 EyePos { 
        get {
            return transform.localPosition;
            
        }
        set {
            transform.localPosition = value;
            
        }
    }

    public void SetEyes (EPlayerState state){
        switch (state)
        {
            case EPlayerState.Neutral:
                Eyes.sprite = EyesNormal;
                StartBlinking();

                break;
            case EPlayerState.Bumped:
                Eyes.sprite = EyesBumped;

                break;
            case EPlayerState.Stunned:
                Eyes.sprite = EyesStunned;

                break;
            case EPlayerState.Dashing:
                Eyes.sprite = EyesDashing;
                break;
            case EPlayerState.Crouching:
                Eyes.sprite = EyesCrouching;
                break;
        }


        // Any state other than Neutral, including ones without a case above, ends the blink loop.
        if (state != EPlayerState.Neutral)
        {
            StopBlinking();
        }
    }

    System.Collections.IEnumerator BlinkRoutine()
    {
        Eyes.sprite = EyesBlinking;
        yield return new WaitForSeconds(BlinkDuration);
        Eyes.sprite = EyesNormal;

        // With the defaults the wait falls between 0.5 and 2 seconds.
        float blinkWaitTime = UnityEngine.Random.Range(MinBlinkTime, MaxBlinkTime);
        yield return new WaitForSeconds(blinkWaitTime);

        // Each cycle starts a fresh coroutine and stores it, so StopBlinking stops the latest one.
        _blinkRoutine = StartCoroutine(BlinkRoutine());
    }

    /// <summary>
    /// Stops a running shift and starts one toward the side the fighter now faces.
    /// </summary>
    public void ShiftEyes(bool facingRight)
    {
        if(_shiftEyesRoutine != null){
            StopCoroutine(_shiftEyesRoutine);
        }
        _shiftEyesRoutine = StartCoroutine(ShiftEyes(facingRight ? EyesRightX : EyesLeftX));

    }

    System.Collections.IEnumerator ShiftEyes(float toX){
        float duration = 0f;

        while(duration < ShiftEyesTime){
            duration += Time.deltaTime;
            // Lerps from the current x, not a fixed start, so motion eases in: with ShiftEyesTime
            // 1 and 0.1 s frames, the first step covers 10% of the remaining gap, later steps
            // larger shares, and t reaches 1 on the last frame.
            float x = Mathf.Lerp(EyePos.x, toX, duration / ShiftEyesTime);
            EyePos = new Vector2(x, EyePos.y);
            yield return null;
        }


    }


}
