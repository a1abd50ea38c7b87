/*
 * Replays a dice throw every 30 s while enabled: the die is stilled and put back at the pose
 * recorded in Awake, and 10 s later a sound plays and a random relative push is applied before the
 * cycle restarts.
 */
using UnityEngine;
using System.Collections;

public class Dice : MonoBehaviour {
    private Vector3 diceStartPos;
    private Vector3 diceStartRot;
    public AudioClip diceSound;

    void Awake() {
        diceStartPos = transform.position;
        diceStartRot = transform.eulerAngles;
    }

    void OnEnable() {
        StartCoroutine(rollDice());
     }

    IEnumerator rollDice() {
        // Velocity is cleared before the pose reset so the previous throw's momentum does not
        // carry into the new one.
        rigidbody.velocity = Vector3.zero;
        transform.position = diceStartPos;
        transform.eulerAngles = diceStartRot;


        yield return new WaitForSeconds(10f);

        cAudio.PlayOneShot("Theme SFX", diceSound, 1f);
        rigidbody.AddRelativeForce(new Vector3(UnityEngine.Random.Range(10, 15), UnityEngine.Random.Range(3, -3), 0));

        yield return new WaitForSeconds(20f);
        StartCoroutine(rollDice());
    }

    void FixedUpdate() {
        rigidbody.AddForce(Vector3.zero);
    }
}
