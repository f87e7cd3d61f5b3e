using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds a clamped master volume and a list of mixers.
/// </summary>
public class VolumeController : MonoBehaviour
{
    private float _volume;
    private const float _minVolume = 0f;
    private const float _maxVolume = 1f;

    public AudioMixer[] AudioMixers;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void SetVolume(float volume)
    {
        // Volume is kept in the range 0 to 1.
        _volume = Mathf.Clamp(volume, _minVolume, _maxVolume);

        foreach (var mixer in AudioMixers)
        {
        }
    }
}
