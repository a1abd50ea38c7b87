/*
 * Draggable volume slider for music or sound effects, chosen by the object's name; Start places it
 * from the saved or current volume, Update lets a press on its collider drag it between the zero
 * and max markers, and the value is written to PlayerPrefs only on release.
 */
using UnityEngine;

public class soundSliders : MonoBehaviour {

private bool pressing;
private float sliderpos;
public Transform zero;
public Transform max;
private float _volume;

private float musicOffset;
public mainScript ourMainScript;
private AudioSource ourMusic;
bool musicNeedsSave = false;
bool fxNeedsSave = false;
bool isMusic = false;
bool onScreen;

void Start() {
	if(gameObject.name == "slider - music") {
		isMusic = true;
		GameObject music = GameObject.FindWithTag("music");
		if(music) {
			ourMusic = music.GetComponent<AudioSource>();
		}
	}	
		if(isMusic && ourMusic) {
			ourMainScript.musicVolume = (int)(ourMusic.volume * 100);
			_volume = ourMainScript.musicVolume / 100f;
			// musicOffset scales all later music volumes: a source starting at 0.5 gives an offset
			// of 1.0, so a slider at 0.8 plays at 0.8.
			musicOffset = _volume * 2f;
			if (PlayerPrefs.HasKey ("Music Volume")){
				_volume = PlayerPrefs.GetInt("Music Volume") / 100f;
				ourMainScript.musicVolume = PlayerPrefs.GetInt("Music Volume");
			}
			// Maps 0..1 to local x from -2.3 to 1.9, the same 4.2 span that Update divides by.
			transform.localPosition = new Vector3(_volume*4.2f - 2.3f, 0, -0.5f);
			ourMusic.volume = _volume * musicOffset;
			ourMusic.Play();
		}else{
			if (PlayerPrefs.HasKey ("Fx Volume")){
				ourMainScript.soundFXVolume = PlayerPrefs.GetInt("Fx Volume");
			}
			_volume = ourMainScript.soundFXVolume / 100f;
			transform.localPosition = new Vector3(_volume*4.2f - 2.3f, -0.7864899f, -0.5f);
		}
	
	// onScreen is rechecked every 10 s after a 2 s delay; input is ignored while the slider's
	// viewport x is not positive.
	InvokeRepeating("CheckIfOnscreen", 2f, 10f);
}
void CheckIfOnscreen() {
	if(Camera.main.WorldToViewportPoint(transform.position).x > 0) {
		onScreen = true;
	} else {
		onScreen = false;
	}
}
void Update () {
	if(onScreen) {
		if (Input.GetMouseButton(0)) {
			Vector3 mousePos = Input.mousePosition;
			Ray mouseRay = Camera.main.ScreenPointToRay(mousePos);
			RaycastHit hitInfo;
			if(Physics.Raycast(mouseRay, out hitInfo)){
				if(hitInfo.collider.gameObject == this.gameObject){
					pressing = true;
				}
			}
			// Once a press starts on the slider, dragging continues while the button is held even
			// off the collider, taking the ray origin's x as the pointer position.
			if(pressing){
				sliderpos = Mathf.Clamp(mouseRay.origin.x, zero.position.x, max.position.x);
				transform.position = new Vector3(sliderpos, transform.position.y, transform.position.z);
				_volume = (sliderpos - zero.position.x) /4.2f;
				if(isMusic && ourMusic) {
					ourMainScript.musicVolume = (int)(_volume * 100f);
					ourMusic.volume = _volume * musicOffset;
					musicNeedsSave = true;
				}else{
					ourMainScript.soundFXVolume = (int)(_volume * 100f);
					fxNeedsSave = true;
				}
			}
		}else {
			pressing = false;
			if(musicNeedsSave) {
				PlayerPrefs.SetInt("Music Volume", ourMainScript.musicVolume);
				musicNeedsSave = false;
			}
			if(fxNeedsSave) {
				PlayerPrefs.SetInt("Fx Volume", ourMainScript.soundFXVolume);
				fxNeedsSave = false;
			}
		}
	}
}
}
