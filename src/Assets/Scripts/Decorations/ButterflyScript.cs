/*
 * Loops a decorative flight while enabled: each cycle snaps the object back to its start position,
 * waits 5–49 whole seconds, tweens it _direction units along z over _time seconds linearly, then
 * starts the next cycle 25 s later.
 */
using UnityEngine;
using System.Collections;

public class ButterflyScript : MonoBehaviour {
    public Animator butterAnim;

    private Vector3 startPos;
    public float _time = 100f;
    public float _direction = -140;

    void Awake() {
        startPos = transform.localPosition;
    }


    void OnEnable() {
        StartCoroutine(buttermov());
     }

    IEnumerator buttermov() {
        transform.localPosition = startPos;
        yield return new WaitForSeconds(UnityEngine.Random.Range(5,50));
        iTween.MoveBy(gameObject, iTween.Hash("z", _direction, "time", _time, "easetype", "linear", "delay", 0));
        yield return new WaitForSeconds(25f);
        StartCoroutine(buttermov());
    }
}
