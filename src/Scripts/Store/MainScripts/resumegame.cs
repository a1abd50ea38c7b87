/*
 * Resume button shown only while a game is in progress; a click crossfades to the theme music and
 * wipes from the menu back to the play camera.
 */
using UnityEngine;
using System.Collections;

public class resumegame : MonoBehaviour {
public Camera playCam;
public Camera menuCam;
public mainScript _mainScrpt;
public back2menu backCubeScrpt;

void Start () {
	renderer.enabled = false;
}
void Update () {
if(_mainScrpt.gameInProgress){	 
 renderer.enabled = true;
}else{
renderer.enabled = false;
}
}
IEnumerator OnMouseDown () {
	if(Shop.instance.openShop || Opencoding.Console.DebugConsole.IsVisible)
		yield break;
	if(_mainScrpt.gameInProgress){
		_mainScrpt.CrossFade(_mainScrpt.menu_AS,_mainScrpt.theme_AS,2f);
		_mainScrpt.screenWipe.SetActive(true);
		cAudio.PlayOneShot("SFX", _mainScrpt.soundFx[11], 0.5f);
		Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.HORIZONTAL_LEFT);
        Fader.Instance.StopAllFadings();
		Fader.Instance.FadeIn(2f);
		// Waits slightly longer than the 2 s fade-in before swapping camera depths behind it.
		yield return new WaitForSeconds(2.1f);
		cAudio.PlayOneShot("SFX", _mainScrpt.soundFx[8], 0.5f);
		menuCam.depth = -1;
		playCam.depth = 1;
		backCubeScrpt.ShowCube();
		Fader.Instance.StopAllFadings();
		Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.HORIZONTAL_RIGHT);
        Fader.Instance.FadeOut(2f);
		// Input is turned back on one second into the 2 s fade-out; the wipe and menu are cleared
		// after it ends.
		yield return new WaitForSeconds(1f);
        _mainScrpt.canPlay = true;
		yield return new WaitForSeconds(2f);
        Fader.Instance.StopAllFadings();
		_mainScrpt.screenWipe.SetActive(false);
		_mainScrpt.cubeMenu.SetActive(false);
		
		// On the game-result screen the bonus panel's parent is brought back to y 7.23.
		if(_mainScrpt.onGRscreen){
			iTween.MoveTo(_mainScrpt.bonus.transform.parent.gameObject, iTween.Hash("y", 7.23f, "time", 1.5f, "easeType", "easeOutBounce"));
		}
	}	
}
}
