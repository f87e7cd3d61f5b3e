/*
 * Plays the assigned particle effect each time Shoot is called.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public ParticleSystem Effect;

    public void Shoot()
    {
        Effect.Play();
    }
}
