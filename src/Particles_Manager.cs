/*
 * Moves the one shared consumable particle system to a target's position and plays it there.
 */
using UnityEngine;

public class Particles_Manager : MonoBehaviour
{
    [Header("Particles")]
    public ParticleSystem   consumableParticle;

    public void PlayConsumableParticle (Transform target)
    {
        consumableParticle.transform.position = target.position;
        consumableParticle.Play();
    }
}
