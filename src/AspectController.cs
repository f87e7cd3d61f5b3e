using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no state or behaviour; adding it to an object changes nothing.
/// </summary>
public class AspectController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
