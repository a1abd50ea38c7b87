/*
 * Hides both heart particle objects on enable and shows them 40 s later, while from 30 s the two
 * curtain images slide apart in opposite directions.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Hearts : MonoBehaviour {
    public Image[] curtain;
    public GameObject[] heartParticles;
    private int counter;

    void OnEnable() {
        heartParticles[0].SetActive(false);
        heartParticles[1].SetActive(false);

        StartCoroutine(openCurtain());
        StartCoroutine(activateParticles());
     }

    IEnumerator activateParticles() {
        yield return new WaitForSeconds(40f);
        heartParticles[0].SetActive(true);
        heartParticles[1].SetActive(true);
    }

    IEnumerator openCurtain() {
        yield return new WaitForSeconds(30f);
        // counter is a field that is never reset, so the curtains slide 400 units each (4000 steps
        // of 0.1, at least 100 s) once per component lifetime and not again on a later enable.
        while (counter < 4000) {
            counter++;
            curtain[0].rectTransform.position = curtain[0].rectTransform.position.SetX
                (curtain[0].rectTransform.position.x-0.1f);
            curtain[1].rectTransform.position = curtain[1].rectTransform.position.SetX
                (curtain[1].rectTransform.position.x+0.1f);
            yield return new WaitForSeconds(0.025f);
        }
    }
}
