/*
 * Sets a warm ambient light and a looping fire clip while enabled, and on disable puts back grey
 * ambient light and stops the clip. Puff reschedules itself, punching the bellows' scale every
 * 11–45 s and then starting a light pulse and a pump sound.
 */
using UnityEngine;
using System.Collections;

public class Forge : MonoBehaviour {
    public Light lightsource;
    private float intens = 0;
    public AudioClip fireSound;
    public AudioClip pumpSound;
    private AudioSource firepit;
    public Transform bellows;

    void OnEnable() {
        RenderSettings.ambientLight = new Color(0.112f, 0.095f, 0.034f, 1f);
        StartCoroutine(Puff());
        firepit = cAudio.Play("Theme SFX", fireSound, true);
    }

    void OnDisable() {
        RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        if (firepit != null) {
            firepit.Stop();
        }
    }

    IEnumerator Puff() {
        yield return new WaitForSeconds(UnityEngine.Random.Range(10, 45));

        iTween.PunchScale(bellows.gameObject, iTween.Hash("y", 0.3f, "time", 9));
        yield return new WaitForSeconds(1f);

        StartCoroutine(PulseColor());
        cAudio.PlayOneShot("Theme SFX", pumpSound, 1f);

        StartCoroutine(Puff());
    }

    /// <summary>
    /// Mathf.Lerp(0, 8, intens/8) returns intens unchanged inside 0–8, so the light climbs 0.04
    /// every 0.01 s to 7.8 (about 195 steps from 0), then falls 0.02 every 0.03 s to 1; intens
    /// keeps its end value, so later pulses start near 1.
    /// </summary>
    IEnumerator PulseColor() {
        while (intens < 7.8f) {
            intens = Mathf.Lerp(0f, 8f, intens / 8f);
            intens += 0.04f;
            lightsource.intensity = intens;
            yield return new WaitForSeconds(0.01f);
        }

        intens = 7.8f;
        while (intens > 1f) {
            intens = Mathf.Lerp(0f, 8f, intens / 8f);
            intens -= 0.02f;
            lightsource.intensity = intens;
            yield return new WaitForSeconds(0.03f);
        }
    }
}
