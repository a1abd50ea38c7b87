/*
 * Starts a looping boil clip on the "Theme SFX" channel when enabled and stops that source when
 * disabled.
 */
using UnityEngine;

public class ChemLab : MonoBehaviour {
    public AudioClip boilSound;
    private AudioSource boilsource;

    void OnEnable() {
        boilsource = cAudio.Play("Theme SFX", boilSound, true);
    }

    void OnDisable() {
        if (boilsource != null) {
            boilsource.Stop();
        }
    }
}
