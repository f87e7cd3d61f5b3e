/*
 * Global access point that tracks live Things and controls how they drop and how they look.
 * Per-type coroutines drop Things on a repeating interval through ThingCreator, and each dropped
 * Thing is destroyed after 10 s. Trait adjustments are applied to existing Things of a type and
 * also stored, so Things dropped later get the same changes. Debug keys trigger drops, clearing
 * and random sheep adjustments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThingManager : MonoBehaviour
{
    private static ThingManager _instance;
    
    public List<Thing> Things;
    public ThingCreator ThingDropper;

    public bool Debug = true;
    
    /// <summary>
    /// There is at most one drop routine per type; starting a new one stops and replaces the old
    /// one.
    /// </summary>
    private Dictionary<EThingType, Coroutine> dropRoutines = new Dictionary<EThingType, Coroutine>();
    #region Monobehaviours

    /// <summary>
    /// Stored adjustments only grow: ClearAllThings and ResetManager leave them in place. Each new
    /// drop replays them in order, so the latest adjustment of a trait wins.
    /// </summary>
    private List<Action<Thing>> AdjustmentActions;
    
    public static ThingManager Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The list is created here, so calling AdjustTrait before Start would throw.
    /// </summary>
    public void Start()
    {
        AdjustmentActions = new List<Action<Thing>>();
        ClearAllThings();
    }

    public void Update()
    {
        // Space drops sheep, Backspace clears everything, and the arrow keys apply random color,
        // size, eye and leg changes to sheep. The sizes drawn here, 0.5 to 1.5, all map to the
        // minimum scale.
        if (Debug)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                DebugDrop();
            }

            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                ClearAllThings();
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                AdjustTrait(EThingType.Sheep, 
                    EThingTrait.Color, 
                    new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)));
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                AdjustTrait(EThingType.Sheep, EThingTrait.Size, UnityEngine.Random.Range(0.5f, 1.5f));
            }


            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                AdjustTrait(EThingType.Sheep, EThingTrait.Eyes, UnityEngine.Random.Range(1, 9));
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                AdjustTrait(EThingType.Sheep, EThingTrait.Legs, UnityEngine.Random.Range(1, 9));
            }

        }
    }
    #endregion

    #region Internals
    
    public void ResetManager()
    {
        ClearAllThings();
    }
    
    public void DebugDrop()
    {
        // The 0.5 s interval is clamped up to 3 s by the drop routine.
        DropSomeThings(EThingType.Sheep, 0.5f);
    }

    public void DropSomeThings(EThingType type, float interval)
    {
        if (dropRoutines.ContainsKey(type))
        {
            StopCoroutine(dropRoutines[type]);
            dropRoutines.Remove(type);
        }
        dropRoutines.Add(type, StartCoroutine(DropThingsRoutine(type, interval)));
    }

    private IEnumerator DropThingsRoutine(EThingType type, float interval)
    {
        // The first drop happens at once, and then one follows every clamped interval until the
        // routine is stopped.
        interval = Mathf.Clamp(interval, 3f, 10f);
        while (true)
        {
            DropThing(type);
            yield return new WaitForSeconds(interval);
        }
    }

    public void DropThing(EThingType type)
    {
        var newThing = ThingDropper.DropThing(type);
        
        // Each dropped Thing gets a 10 s lifetime before it is removed.
        StartCoroutine(CleanUpThingRoutine(newThing, 10f));
                
        // Stored adjustments run before the Thing is added to the list, so it appears already
        // adjusted.
        foreach (var action in AdjustmentActions)
        {
            action.Invoke(newThing);
        }
        
        Things.Add(newThing);
    }
    
    private IEnumerator CleanUpThingRoutine(Thing thing, float cleanUpTimer)
    {
        yield return new WaitForSeconds(cleanUpTimer);
        // The Thing may already have been destroyed by ClearAllThings; the Unity null check skips
        // it in that case.
        if (thing != null)
        {
            Things.Remove(thing);
            thing.DestroySelf();
        }
    }

    /// <summary>
    /// Drop routines keep running after this call, so new Things continue to arrive.
    /// </summary>
    public void ClearAllThings()
    {
        foreach (var thing in Things)
        {
            thing.DestroySelf();
        }
        
        Things.Clear();
    }

    public void AdjustTrait(EThingType type, EThingTrait trait, float adjust)
    {
        switch (trait)
        {
            case EThingTrait.Speed:
                // Maps the value to an interval that the drop routine then clamps to 3..10 s; a
                // higher speed drops more often, for example 5 gives 5 s and 8 gives 3 s.
                adjust = 10f - adjust;
                DropSomeThings(type, adjust);
                break;
            default:
                // The closure captures type, trait and the final adjust value, so replays use the
                // same numbers.
                AdjustmentActions.Add((thing) =>
                {
                    if (thing.Type != type) return;
                    AdjustTrait(thing, trait, adjust);   
                });

                foreach (var thing in Things)
                {
                    if (thing.Type != type) continue;
                    AdjustTrait(thing, trait, adjust);
                }
                break;
        }
    }

    private void AdjustTrait(Thing thing, EThingTrait trait, float adjust)
    {
        thing.AdjustTrait(trait, adjust);
    }

    /// <summary>
    /// The action is stored for any trait, but Thing only acts on Color with this overload.
    /// </summary>
    public void AdjustTrait(EThingType type, EThingTrait trait, Color adjust)
    {
        AdjustmentActions.Add((thing) =>
        {
            if (thing.Type != type) return;
            AdjustTrait(thing, trait, adjust);
        });

        foreach (var thing in Things)
        {
            if (thing.Type != type) continue;
            thing.AdjustTrait(trait, adjust);
        }
    }

    private void AdjustTrait(Thing thing, EThingTrait trait, Color adjust)
    {
        thing.AdjustTrait(trait, adjust);
    }
    #endregion
}
