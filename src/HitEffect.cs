/*
 * Gives the cross a random whole-degree z rotation from 0 to 359 when created.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    public Transform CrossTransform;

    private void Awake()
    {
        CrossTransform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
    }
}
