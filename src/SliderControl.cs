/*
 * Sets a UI slider to an initial value and animates later changes, optionally tinting an image
 * from a gradient by the value. SmoothSetValue clamps the target to the slider's range, stops any
 * animation in progress and starts a coroutine that lerps toward it over the given duration, then
 * sets the exact target and runs an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SliderControl : MonoBehaviour
{
    public Slider Slider;
    public float InitialValue;
    public bool ShouldShiftColor;
    public Gradient ColorShift;
    public Image ImageToColorShift;
    Coroutine _currentRoutine;

    public void Awake(){
        Slider.value = InitialValue;
        
        if(ShouldShiftColor){
            // Treats the value as 0 to 100 and reads the gradient backwards: value 100 maps to 0,
            // value 25 to 0.75.
            ImageToColorShift.color = ColorShift.Evaluate(Mathf.Lerp(1, 0, InitialValue / 100));
        }
    }

    public void SmoothSetValue(float duration, float targetValue){
        SmoothSetValue(duration, targetValue, null);
    }

    public void SmoothSetValue(float duration, float targetValue, System.Action afterAction){
        float currValue = Slider.value;
        // When the slider already holds the target, nothing starts and the callback is not run.
        if(currValue != targetValue)
        {
            if(targetValue < Slider.minValue){
                targetValue = Slider.minValue;
            }
            if(targetValue > Slider.maxValue){
                targetValue = Slider.maxValue;
            }

            if(_currentRoutine != null){
                StopCoroutine(_currentRoutine);
            }

            if(targetValue >= Slider.minValue && targetValue <= Slider.maxValue){
                _currentRoutine = StartCoroutine(SmoothValueChange(duration, targetValue, afterAction));
                return;
            }
        }
    }

    public IEnumerator SmoothValueChange(float duration, float targetValue, System.Action afterFinishAction){
        float elapsedTime = 0f;
        float originalValue = Slider.value;

        while (elapsedTime < duration){
            // Waits before each step, so the first visible update uses t = 0.
            yield return new WaitForEndOfFrame();
            
            float t = elapsedTime / duration;

            Slider.value = Mathf.Lerp(originalValue, targetValue, t);
            
            elapsedTime += Time.deltaTime;
            
            if(ShouldShiftColor){
                ImageToColorShift.color = ColorShift.Evaluate(Mathf.Lerp(1, 0, Slider.value / 100));
            }
        }
        Slider.value = targetValue;
        
        if(afterFinishAction != null){
            afterFinishAction();
        }
    }
}
