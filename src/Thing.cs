/*
 * A physics-driven creature whose look is changed at runtime through traits. Size and color
 * changes animate over time through coroutines; a new call stops the running one and blends on
 * from the current value. Eye and leg counts remove the existing parts and spawn new ones on
 * random, distinct spawn points. Bump calls set the velocity directly, and DestroySelf leaves a
 * particle effect behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Thing : MonoBehaviour, IBumpable
{
    public List<Sprite> EyeSprites;
    public List<Sprite> LegSprites;
    
    public List<ThingPart> Legs;
    public List<ThingEye> Eyes;

    public ThingEye EyeReference;
    public ThingPart LegReference;

    public Transform EyeParent;
    
    public List<Transform> EyeSpawnTransforms;
    public List<Transform> LegSpawnTransforms;

    protected SpriteRenderer Renderer;
    
    public EThingType Type;
    public List<EThingTrait> Traits;

    private bool _bumped = false;
    private bool _grounded = false;
    
    #region Monobehaviours
    
    private Rigidbody2D _rigidbody;

    /// <summary>
    /// Trait values from 1 to 10 map onto this range as a multiplier of the original scale.
    /// </summary>
    private Vector2 ScaleRange = new Vector2(0.25f, 1.5f);
    private string thingTagString = "Thing";
    public ParticleSystem DestroyFX;
    
    /// <summary>
    /// Reset and Awake do the same setup: they cache the rigidbody and renderer, set the tag, and
    /// record the scale that SetScale multiplies.
    /// </summary>
    public void Reset()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        tag = thingTagString;
        Renderer = GetComponent<SpriteRenderer>();

        _originalScale = transform.localScale;
    }

    public void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        tag = thingTagString;
        Renderer = GetComponent<SpriteRenderer>();

        _originalScale = transform.localScale;
    }

    private Vector3 _originalScale;

    #endregion

    /// <summary>
    /// With no cached rigidbody, the getter returns zero and the setter does nothing.
    /// </summary>
    public Vector2 Velocity
    {
        get
        {
            if (_rigidbody != null)
            {
                return _rigidbody.velocity;
            }

            return Vector2.zero;
        }
        set
        {
            if (_rigidbody != null)
            {
                _rigidbody.velocity = value;
            }
        }
    }
    
    // This is for toggling bumping on each thing
    public void Bumped(Vector2 direction, bool fromRight, float force, float bumpedDuration, float stunnedDuration)
    {
        _bumped = true;

        // The direction is normalized and then passed through MotionUtil.SixWayNormalized together
        // with the side flag.
        direction = MotionUtil.SixWayNormalized(direction.normalized, fromRight, false);
        
        // Prevents the thing from being grounded
        if (_grounded && direction.y < 0) direction.y = 0;
        
        // Normalizing again keeps the speed equal to force after y may have been zeroed. For
        // example, (0.6, -0.8) becomes (0.6, 0) and then (1, 0) times force.
        Velocity = direction.normalized * force;
    }

    #region Color

    public Gradient ColorGradient;

    #endregion

    #region Coroutines

    private Coroutine _colorChangeRoutine;
    private Coroutine _scaleChangeRoutine;
    
    #endregion

    #region Internals
    
    /// <summary>
    /// The effect clone is placed at the thing's position without a parent, so it stays in the
    /// scene after this object is destroyed.
    /// </summary>
    public void DestroySelf()
    {
        var clone = Instantiate(DestroyFX);
        clone.transform.position = transform.position;
        Destroy(gameObject);
    }

    /// <summary>
    /// Eye and leg counts are truncated to int, so 3.9 gives 3 eyes. Traits not listed here are
    /// ignored.
    /// </summary>
    public virtual void AdjustTrait(EThingTrait trait, float adjustment)
    {
        switch (trait)
        {
            case EThingTrait.Size:
                SetScale(adjustment);
                break;
            case EThingTrait.Eyes:
                SetEyes((int) adjustment);
                break;
            case EThingTrait.Legs:
                SetLegs((int) adjustment);
                break;
            case EThingTrait.Color:
                SetColor(adjustment);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Only the Color trait takes a Color; any other trait is ignored.
    /// </summary>
    public virtual void AdjustTrait(EThingTrait trait, Color color)
    {
        switch (trait)
        {
            case EThingTrait.Color:
                SetColor(color);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each old eye shrinks to zero over 0.1 s and then destroys itself. The list is cleared at
    /// once, so only the new eyes are tracked. Clamping the count to the number of spawn points
    /// lets the retry loop below always find a free point; for example, 8 requested with 5 points
    /// gives 5 eyes.
    /// </summary>
    protected void SetEyes(int numEyes)
    {
        foreach (var eye in Eyes)
        {
            eye.SetScale(0, 0.1f, eye.DestroySelf);
        }
        
        Eyes.Clear();
        
        numEyes = Mathf.Clamp(numEyes, 0, EyeSpawnTransforms.Count);

        var usedTransforms = new List<Transform>();
        for (int i = 0; i < numEyes; i++)
        {
            // Random picks are retried until an unused point comes up, so each eye gets its own
            // spawn point.
            var eyePos = EyeSpawnTransforms[Random.Range(0, EyeSpawnTransforms.Count)];
            while (usedTransforms.Contains(eyePos))
            {
                eyePos = EyeSpawnTransforms[Random.Range(0, EyeSpawnTransforms.Count)];
            }
            usedTransforms.Add(eyePos);

            // Each eye is parented to its spawn point, with a random rotation around z.
            var eye = Instantiate(EyeReference, eyePos.position,
                Quaternion.Euler(0f, 0f, Random.Range(0, 360)), eyePos);
            
            eye.SetScale(0);
            // The eye then scales over 0.5 s to between 0.5 and 1.5 times its prefab scale, and
            // gets a random sprite.
            eye.SetScale(Random.Range(0.5f, 1.5f));
            eye.SetSprite(EyeSprites[Random.Range(0, EyeSprites.Count)]);
            
            Eyes.Add(eye);
        }
    }

    /// <summary>
    /// Works like SetEyes but for legs. If LegReference is missing, it logs a message and returns
    /// after the old legs are already gone.
    /// </summary>
    protected void SetLegs(int numLegs)
    {
        foreach (var leg in Legs)
        {
            leg.SetScale(0, 0.1f, leg.DestroySelf);
        }
        
        Legs.Clear();
        
        numLegs = Mathf.Clamp(numLegs, 0, LegSpawnTransforms.Count);

        var usedTransforms = new List<Transform>();
        for (int i = 0; i < numLegs; i++)
        {
            var legPos = LegSpawnTransforms[Random.Range(0, LegSpawnTransforms.Count)];
            while (usedTransforms.Contains(legPos))
            {
                legPos = LegSpawnTransforms[Random.Range(0, LegSpawnTransforms.Count)];
            }
            usedTransforms.Add(legPos);

            if (LegReference == null)
            {
                Debug.Log("Leg reference missing? Ignoring for now.");
                return;
            }

            var leg = Instantiate(LegReference, legPos.position,
                legPos.rotation, legPos);
            // The local rotation is zeroed, so each leg takes the orientation of its spawn point.
            leg.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            leg.SetScale(0);
            leg.SetScale(Random.Range(0.5f, 1.5f));
            leg.SetSprite(LegSprites[Random.Range(0, LegSprites.Count)]);
            
            Legs.Add(leg);
        }
    }

    protected void SetColor(Color color, float duration = 0.5f)
    {
        if (_colorChangeRoutine != null) StopCoroutine(_colorChangeRoutine);
        _colorChangeRoutine = StartCoroutine(ColorChangeRoutine(Renderer.color, color, duration));
    }

    /// <summary>
    /// colorValue is mapped from 1..10 onto the gradient's 0..1 and clamped, so 5.5 picks the
    /// gradient's midpoint and anything at or below 1 picks its start.
    /// </summary>
    protected void SetColor(float colorValue, float duration = 0.5f)
    {
        if (_colorChangeRoutine != null) StopCoroutine(_colorChangeRoutine);

        var color = ColorGradient.Evaluate(Mathf.InverseLerp(1f, 10f, colorValue));

        _colorChangeRoutine = StartCoroutine(ColorChangeRoutine(Renderer.color, color, duration));
    }

    /// <summary>
    /// On the last frame time/duration can go past 1; Color.Lerp clamps it, so the final color is
    /// exact. A duration of 0 skips the loop and leaves the color unchanged.
    /// </summary>
    private IEnumerator ColorChangeRoutine(Color oldColor, Color newColor, float duration)
    {
        var time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            Renderer.color = Color.Lerp(oldColor, newColor, time / duration);
            yield return null;
        }
    }
    
    protected void SetScale(float scaleAdjust, float duration = 0.5f)
    {
        if (_scaleChangeRoutine != null) StopCoroutine(_scaleChangeRoutine);

        // For example, 5.5 gives a multiplier of 0.875 and 10 gives 1.5, while any value at or
        // below 1 gives 0.25.
        scaleAdjust = Mathf.Lerp(ScaleRange.x, ScaleRange.y, Mathf.InverseLerp(1f, 10f, scaleAdjust));

        _scaleChangeRoutine = StartCoroutine(ScaleChangeRoutine(transform.localScale,
            _originalScale * scaleAdjust, duration));
    }
    
    /// <summary>
    /// Vector3.Lerp clamps t, so the last frame lands exactly on newScale.
    /// </summary>
    private IEnumerator ScaleChangeRoutine(Vector3 oldScale, Vector3 newScale, float duration)
    {
        var time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(oldScale, newScale, time / duration);
            yield return null;
        }
    }

    #endregion
}
