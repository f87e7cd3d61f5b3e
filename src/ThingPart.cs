/*
 * A visual sub-part of a Thing, such as an eye or a leg. It swaps its sprite and animates its
 * scale as a multiple of the scale recorded in Awake. It can optionally run a callback when the
 * animation finishes, which Thing uses to destroy parts after they shrink.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThingPart : MonoBehaviour
{
    
    public SpriteRenderer Renderer;
    
    private Vector3 _originalScale;
    private Coroutine _scaleChangeRoutine;

    private void Awake()
    {
        _originalScale = transform.localScale;
    }
    
    public void SetSprite(Sprite sprite)
    {
        Renderer.sprite = sprite;
    }

    /// <summary>
    /// A new call stops the running animation, whose callback then never runs; a part interrupted
    /// while shrinking is therefore not destroyed.
    /// </summary>
    public void SetScale(float scaleAdjust, float duration = 0.5f, Action postScaleAction = null)
    {
        if (_scaleChangeRoutine != null) StopCoroutine(_scaleChangeRoutine);

        _scaleChangeRoutine = StartCoroutine(ScaleChangeRoutine(transform.localScale,
            _originalScale * scaleAdjust, duration, postScaleAction));
    }
    
    private IEnumerator ScaleChangeRoutine(Vector3 oldScale, Vector3 newScale, float duration, Action postRoutineAction = null)
    {
        var time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(oldScale, newScale, time / duration);
            yield return null;
        }
        
        // The callback runs only after the final frame of scaling.
        postRoutineAction?.Invoke();
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
