using UnityEngine;

/// <summary>
/// A nebula of the galaxy map: the particle system on the same object, scattered again from the game's seed so that
/// a game always shows the same nebulae.
/// </summary>
internal class NebulaGenerator : MonoBehaviour
{
    public void InitializeNebulaGenerator(int seed)
    {
        ParticleSystem particles = GetComponent<ParticleSystem>();
        particles.randomSeed = (uint)seed;
        particles.Play();
    }
}
