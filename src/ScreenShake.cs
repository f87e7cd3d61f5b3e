using UnityEngine;

/// <summary>
/// Shakes this transform's local position around where it started, with strength decaying linearly
/// to zero; the last instance to wake is the one Instance returns.
/// </summary>
public class ScreenShake : MonoBehaviour
{
    private static ScreenShake _instance;

    private Vector3 _originalPosition;

    public float ShakeAmount;
    public float ShakeDuration;
    private float _shakeAmount;     // Current shake amount
    private float _shakeDuration;   // Total shake timer length
    private float _shakeTime;       // How much time is left

    #region Monobehaviours

    public static ScreenShake Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // Taken in Start, so the rest position is the local position at start, and shakes always
        // return here.
        _originalPosition = transform.localPosition;
    }

    private void Update()
    {
        TryShake();
    }

    #endregion

    #region Internals

    public void SetShake(float shakeAmount, float shakeDuration)
    {
        _shakeAmount = shakeAmount;
        // Starting a new shake replaces one in progress rather than adding to it.
        _shakeTime = _shakeDuration = shakeDuration;
    }

    public void SetShake(float shakeAmount)
    {
        SetShake(shakeAmount, ShakeDuration);
    }
    
    public void SetShake()
    {
        SetShake(ShakeAmount, ShakeDuration);
    }

    private void TryShake()
    {
        // Check if shake is active
        if (_shakeTime > 0)
        {
            _shakeTime -= Time.deltaTime;

            // Calculate shake amounts, shake strength from 0-_shakeAmount, over _shakeTime with the max time being _shakeDuration
            float currentShakeAmount = Mathf.Lerp(0f, _shakeAmount, _shakeTime / _shakeDuration);

            // Shake off original position over x and y between +- _shakeAmount
            float shakeX = Random.Range(-currentShakeAmount, currentShakeAmount);
            float shakeY = Random.Range(-currentShakeAmount, currentShakeAmount);
            
            // Update current transform position
            Vector3 currentCameraShakePosition = new Vector3(_originalPosition.x + shakeX, _originalPosition.y + shakeY, _originalPosition.z);
            transform.localPosition = currentCameraShakePosition;

        }
        else
        {
            // Sets the rest position every frame while idle.
            transform.localPosition = _originalPosition;
        }
    }

    #endregion
}
