/*
 * Every 3 s from Start, each fish particle system has a 1-in-10 chance to emit 0–4 particles.
 */
using UnityEngine;

public class Swim : MonoBehaviour {
    public ParticleSystem[] fish;

    void Start() {
        InvokeRepeating("SpawnFish", 0f, 3f);
    }

    void SpawnFish() {
        for (int i = 0; i < fish.Length; i++) {
            if (UnityEngine.Random.Range(0, 10) == 0) {
                fish[i].Emit(UnityEngine.Random.Range(0,5));
                
            }
        }
    }
}
