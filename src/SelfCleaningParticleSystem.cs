/*
 * Destroys its GameObject on the first frame the ParticleSystem fetched in Start is no longer
 * playing.
 */
using UnityEngine;

public class SelfCleaningParticleSystem : MonoBehaviour
{
    private ParticleSystem p;
    void Start()
    {
        p = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (!p.isPlaying)
            Destroy(gameObject);
    }
}
