/*
 * Holds hand1 at its starting local position by reapplying it in LateUpdate every frame.
 */
using UnityEngine;

public class Gambler : MonoBehaviour {
    public Transform hand1;
    public Vector3 hand1pos;

    void Start() {
        hand1pos = hand1.localPosition;
    }

    void LateUpdate() {
        hand1.localPosition = hand1pos;
    }
}
