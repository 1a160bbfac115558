/*
 * Hands out child particle systems, inactive ones included, round-robin: with three children the
 * indices go 0, 1, 2, 0. It needs at least one child.
 */
using UnityEngine;

public class ParticlePool : MonoBehaviour
{

    ParticleSystem[] particles;
    int lastUsed;

    void Awake()
    {
        particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    public ParticleSystem GetParticleSystem()
    {
        ParticleSystem particle = particles[lastUsed];
        lastUsed++;

        if(lastUsed >= particles.Length)
        {
            lastUsed = 0;
        }

        return particle;
    }
}
