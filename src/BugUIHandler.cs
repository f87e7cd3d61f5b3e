/*
 * Shows one Bug on a slider, two toggles, two labels and a tinted image, and writes slider and
 * ignore-toggle changes back to that Bug. UpdateActiveBug stores the bug and refreshes each
 * widget, and uses blank or off values when the bug is null. While Interactable is set, Update
 * turns the left and right arrows into one-step slider moves and the up arrow into an ignore
 * toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BugUIHandler : MonoBehaviour
{
    public Slider ValueSlider;
    public Bug Bug;
    public TextMeshProUGUI Label;
    public TextMeshProUGUI RiskLevel;
    public Toggle Ignore;
    public Toggle Critical;
    public bool Interactable;
    
    public Image RecolorImage;
    public Gradient ColorShift;

    public void UpdateActiveBug()
    {
        UpdateActiveBug(Bug);
    }

    public void UpdateActiveBug(Bug bug)
    {
        Bug = bug;
        // Trait is added after a space only when it is not EThingTrait.Create, so a Create bug
        // shows its Type alone.
        Label.text = Bug != null ? 
            Bug.Type + (Bug.Trait != EThingTrait.Create ? " " + Bug.Trait : "") : 
            "No Active Bugs";
        ValueSlider.value = Bug != null ? Bug.CurrentSettingValue : 0;
        Ignore.isOn = Bug != null ? Bug.Ignore : false;
        Critical.isOn = Bug != null ? Bug.Critical : false;
        RiskLevel.text = Bug != null ? string.Format("Risk Level: {0}", Bug.RiskLevel) : "";

        // The risk level is divided by 5 to place it on the gradient, so a level of 2 gives 0.4.
        // Lerp clamps its third argument to 0..1, so levels above 5 get the gradient's end colour.
        float taintValue = Bug != null ? Bug.RiskLevel / 5f : 0;
        RecolorImage.color = ColorShift.Evaluate(Mathf.Lerp(0f, 1f, taintValue));
    }

    public void ChangeSlider(int value)
    {
        if (Bug != null)
        {
            // The Slider clamps the new value to its own range before the bug stores it as an int,
            // so the bug's value stays inside the slider's limits.
            ValueSlider.value = ValueSlider.value + value;
            Bug.CurrentSettingValue = (int)ValueSlider.value;
        }
    }

    public void ToggleIgnore()
    {
        // The toggle flips even with no bug; only the write-back is skipped.
        Ignore.isOn = !Ignore.isOn;
        if (Bug != null)
        {
            Bug.Ignore = Ignore.isOn;
        }
    }

    public void Update()
    {
        if (!Interactable) return;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            ChangeSlider(-1);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ChangeSlider(1);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ToggleIgnore();
        }
    }
}
