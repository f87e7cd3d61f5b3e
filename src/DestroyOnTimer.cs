/*
 * Destroys its own GameObject DestroyAfterTime seconds after Awake, or after SetDestroy is called
 * when SetDestroyOnAwake is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyOnTimer : MonoBehaviour {
    public bool SetDestroyOnAwake = true;
    public float DestroyAfterTime = 0.3f;

    void Awake () 
    {
        if (SetDestroyOnAwake)
        {
            SetDestroy();
        }
    }

    public void SetDestroy()
    {
        // Each call starts another timer.
        StartCoroutine(DestroyAfterTimer());
    }

    private IEnumerator DestroyAfterTimer()
    {
        yield return new WaitForSeconds(DestroyAfterTime);
        Destroy(gameObject);
    }

}
