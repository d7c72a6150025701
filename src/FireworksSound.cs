/*
 * Repeats a fireworks cycle without end: each cycle lasts a random 1 to 1.5 s plus a short random
 * delay and restarts the visual effect. Within each cycle, one randomly chosen explosion clip
 * plays once the delay runs out. The delay value is also written to the effect's Height property.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.VFX;
using UnityEngine.Audio;

public class FireworksSound : MonoBehaviour
{
    float explosionTimer;
    float lifeTime;
    float totalTimer;
    void Start()
    {
        explosionTimer = UnityEngine.Random.Range(0.01f, 0.2f);
        lifeTime = UnityEngine.Random.Range(1f, 1.5f);
        totalTimer = lifeTime + explosionTimer;
        GetComponent<VisualEffect>().SetFloat("Height", explosionTimer);
        GetComponent<VisualEffect>().SetFloat("LifeTime", lifeTime);
        GetComponent<VisualEffect>().Play();

        // The three clips are loaded under keys ending in 1, 2 and 3, so Update can build a key by
        // appending a random number.
        Toolbox.Instance.Get<AudioManager>().Load("Explosion1", "LevelsSounds/RecapEndLevel/Fireworks/Explosion 1");
        Toolbox.Instance.Get<AudioManager>().Load("Explosion2", "LevelsSounds/RecapEndLevel/Fireworks/Explosion 2");
        Toolbox.Instance.Get<AudioManager>().Load("Explosion3", "LevelsSounds/RecapEndLevel/Fireworks/Explosion 3");
    }

    void Update()
    {
        explosionTimer -= Time.deltaTime;
        if (explosionTimer <= 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the suffix is 1, 2 or 3.
            Toolbox.Instance.Get<AudioManager>().Play("Explosion" + UnityEngine.Random.Range(1, 4), Camera.main.gameObject, "InGame/SecondarySFX");
            // 10 s is far longer than any cycle (at most 1.7 s), so the sound plays only once per
            // cycle until the reset below sets a new short delay.
            explosionTimer = 10;
        }
        totalTimer -= Time.deltaTime;
        if (totalTimer <= 0)
        {
            explosionTimer = UnityEngine.Random.Range(0.01f, 0.2f);
            lifeTime = UnityEngine.Random.Range(1f, 1.5f);
            totalTimer = lifeTime + explosionTimer;
            GetComponent<VisualEffect>().SetFloat("Height", explosionTimer);
            GetComponent<VisualEffect>().SetFloat("LifeTime", lifeTime);
            GetComponent<VisualEffect>().Play();
        }
    }
}
