/*
 * On enable, stops any tweens on the object and its children, then loops: reset to the start
 * position, wait 5–49 s, move 40 units along z over 10 s linearly, and restart after 25 s.
 */
using UnityEngine;
using System.Collections;

public class LeopardScript : MonoBehaviour {
    public Animator leoAnimator;
    private Vector3 startPos;

    void Awake() {
        startPos = transform.localPosition;
    }

    void OnEnable() {
        iTween.Stop(gameObject, true);
        StartCoroutine(leoAnimz());
    }

    IEnumerator leoAnimz() {
        transform.localPosition = startPos;
        yield return new WaitForSeconds(UnityEngine.Random.Range(5,50));
        iTween.MoveBy(gameObject, iTween.Hash("z", 40, "time", 10, "easetype", "linear", "delay", 0));
        yield return new WaitForSeconds(25f);
        StartCoroutine(leoAnimz());
    }
}
