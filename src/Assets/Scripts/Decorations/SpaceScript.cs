/*
 * Animates a space backdrop each frame: the object creeps forward with slowly rising speed, three
 * nebulas spin and the background texture scrolls. SpaceShip alternates the hub between two preset
 * poses and colors, holding it still for 15–20 s and then letting it travel for 180–299 s before
 * switching.
 */
using UnityEngine;
using System.Collections;

public class SpaceScript : MonoBehaviour {
	private float offset;
	private float camspeed = .2f;
	private float nebulaspeed = .01f;
	private float hubarmspeed = 1.0f;
	public float hubspeed = 15.0f;
	public GameObject[] nebulas;
	public GameObject theHub;
	public Animator hubAnimator;
	public Color[] hubColors;
	public Renderer hubRenderer;
	public Renderer bg;
	Vector3 hubstartpos1;
	Vector3 hubstartpos2;
	Vector3 hubstartrot1;
	Vector3 hubstartrot2;
	bool hubMoving;

	void Awake() {
		hubstartpos1 = new Vector3 (94.6f, -63.3f, 25.8f);
		hubstartrot1 = new Vector3 (8f , 126.2f, 0f);
		hubstartpos2 = new Vector3 (-270f, -47.7f, 92.5f);
		hubstartrot2 = new Vector3 (1f, 263.5f, 5.5f);
	}

    void OnEnable() {
		StartCoroutine(SpaceShip(UnityEngine.Random.value >= 0.5f));
    }

    void Update() {
        transform.Translate(Vector3.forward * camspeed * Time.deltaTime);
        // Speed grows 0.001 per second, so after 100 s the object moves at 0.3 units/s instead of
        // 0.2.
        camspeed += 0.001f*Time.deltaTime;
        offset += (0.0005f*Time.deltaTime);
		// Nebulas 0 and 1 turn one way and nebula 2 the other, by nebulaspeed degrees per frame,
		// so the array needs at least three entries.
		for (int i = 0; i<2; i++) {
			nebulas[i].transform.eulerAngles = new Vector3(nebulas[i].transform.eulerAngles.x,
			                                               nebulas[i].transform.eulerAngles.y,
			                                               nebulas[i].transform.eulerAngles.z
			                                               +nebulaspeed);
		}
		for (int i = 2; i<3; i++) {
			nebulas[i].transform.eulerAngles = new Vector3(nebulas[i].transform.eulerAngles.x,
			                                               nebulas[i].transform.eulerAngles.y,
			                                               nebulas[i].transform.eulerAngles.z
			                                               -nebulaspeed);
		}
		if (hubMoving) {
			// Arm speed starts at 1 and drops 0.06 per second, reaching 0 about 16.7 s after
			// moving begins and going negative after that.
			hubarmspeed -= (0.06f * Time.deltaTime);
			theHub.transform.Translate(Vector3.forward * -hubspeed * Time.deltaTime);
			hubAnimator.SetFloat("moveArms", hubarmspeed);
		}
		
		// offset rises 0.0005 per second; after 100 s the texture is shifted by (0.05, -0.025).
		bg.material.SetTextureOffset ("_MainTex", new Vector2(offset,-offset/2));
    }

    IEnumerator SpaceShip(bool first) {
		hubMoving = false;
		if (first) {
			hubRenderer.material.SetColor("_Color", hubColors[0]);
			theHub.transform.localPosition = hubstartpos1;
			theHub.transform.localEulerAngles = hubstartrot1;
		} else {
			hubRenderer.material.SetColor("_Color", hubColors[1]);
			theHub.transform.localPosition = hubstartpos2;
			theHub.transform.localEulerAngles = hubstartrot2;
		}
        yield return new WaitForSeconds(UnityEngine.Random.Range(15, 21));
		hubMoving = true;
		hubarmspeed = 1.0f;
        yield return new WaitForSeconds(UnityEngine.Random.Range(180, 300));
		StartCoroutine(SpaceShip(!first));
    }
}
