using UnityEngine;

/// <summary>
/// Starts the background track once when the scene starts.
/// </summary>
public class BackgroundMusic : MonoBehaviour
    {
    public SoundScriptable BGM;
    // Start is called before the first frame update
    void Start()
        {
        AudioManager.Instance.Play(BGM);    
        }
    }
