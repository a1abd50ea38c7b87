/*
 * Builds one cube on the splash screen. On Start it registers with CubiDrop, gives all six face
 * objects one randomly chosen theme texture, turns itself a random quarter turn, and then resets
 * some face rotations based on the resulting euler angles. DropDown waits a delay and then tweens
 * the cube 20 units down with a bounce; FinishDrop stops that and snaps it to 20 below the
 * position recorded in OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEnums; 

public class SplashCubi : MonoBehaviour {
	public GameObject blue;
	public GameObject red;
	public GameObject green;
	public GameObject orange;
	public GameObject purple;
	public GameObject yellow;

	public Sprite[] cubeThemes;

	private Vector3 startPos;

	/// <summary>
	/// Euler angles that FixFaces compares against using Unity's approximate Vector3 equality.
	/// </summary>
	Vector3 BLUE = new Vector3(270f, 0f, 0f);
	Vector3 RED = new Vector3(90f, 0f, 0f);
	Vector3 GREEN = new Vector3(0f, 270f, 0f);
	Vector3 ORANGE = new Vector3(0f, 90f, 0f);
	Vector3 PURPLE = new Vector3(0f, 180f, 0f);
	Vector3 YELLOW = new Vector3(0f, 0f, 0f);

	void OnEnable() {
		// Recorded on each enable; it is the base for FinishDrop's snap position.
		startPos = transform.localPosition;
	}

	// Use this for initialization
	void Start () {
		CubiDrop.Instance.cubis.Add(this);

		RandomizeTheme();
		RandomizeDirection();
		FixFaces();
	}

	void RandomizeTheme() {
		Texture2D newTexture = cubeThemes[Random.Range(0, cubeThemes.Length)].texture;

		blue.renderer.material.mainTexture = newTexture;
		red.renderer.material.mainTexture = newTexture;
		green.renderer.material.mainTexture = newTexture;
		orange.renderer.material.mainTexture = newTexture;
		purple.renderer.material.mainTexture = newTexture;
		yellow.renderer.material.mainTexture = newTexture;
	}

	/// <summary>
	/// Integer Random.Range excludes its maximum, so turns about the up axis are -180, -90, 0 or
	/// 90, and turns about the right axis are -90, 0 or 90.
	/// </summary>
	void RandomizeDirection() {
		if(Random.Range(0, 2) == 0) {
			transform.Rotate(Vector3.up, 90 * Random.Range(-2, 2));
		} else {
			transform.Rotate(Vector3.right, 90 * Random.Range(-1, 2));
		}
	}

	/// <summary>
	/// YELLOW, or any angle that matches no case, leaves the faces unchanged.
	/// </summary>
	void FixFaces() {
		if(transform.rotation.eulerAngles == YELLOW) {

		} 
		else if(transform.rotation.eulerAngles == PURPLE) {
			red.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 180));
			blue.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
		}
		else if(transform.rotation.eulerAngles == RED) {
			blue.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
			purple.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 270));
			green.transform.localRotation = Quaternion.Euler(new Vector3(270, 90, 0));
			orange.transform.localRotation = Quaternion.Euler(new Vector3(90, 90, 0));
		}
		else if(transform.rotation.eulerAngles == BLUE) {
			red.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 180));
			purple.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 270));
			green.transform.localRotation = Quaternion.Euler(new Vector3(90, 270, 0));
			orange.transform.localRotation = Quaternion.Euler(new Vector3(270, 270, 0));
		}
		else if(transform.rotation.eulerAngles == GREEN) {
			red.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
			blue.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		}
		else if(transform.rotation.eulerAngles == ORANGE) {
			red.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 180));
			blue.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		}
	}

	public void DropDown(float delay) {
		StartCoroutine(DropDownCoroutine(delay));
	}

	IEnumerator DropDownCoroutine(float delay) {
		yield return new WaitForSeconds(delay);
		// The target is the current world y minus 20, and the time is scaled by timeScale, so a
		// timeScale of 0.5 gives 0.5.
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.position.y - 20f, "time", 1.0f * Time.timeScale, "easeType", "easeOutBounce"));
	}

	public void FinishDrop() {
		StopAllCoroutines();
		iTween.Stop(gameObject);
		// Ends at the same place a finished drop would, 20 below the recorded start.
		transform.localPosition = startPos.SetY(startPos.y - 20f);
	}
}
