/*
 * Plays the startup splash as one coroutine: it spawns a randomly chosen themed background, then
 * steps through the logo, big cube and menu buttons with timed waits, ending with every element in
 * its final state and the menu music playing. A mouse press sets skipSplash, which ends the
 * remaining waits and skips the optional stages. Update shows the background only while the splash
 * camera's depth is 1 and hides it at -1.
 */
using UnityEngine;
using System.Collections;

public class splashIntro : MonoBehaviour {
public GameObject prisaviaLogo;
public GameObject bigCube;
public GameObject shopLogoGO;
public GameObject[] cubeButtons;
public AudioClip[] splashSounds;
public Camera splashCam;
public static bool startSplash = false;
public bool skipSplash = false;
public mainScript _mainScrpt;
public GameObject dynamicBG;

IEnumerator Start () {

	string[] levels = new string[] {"chemistry", "animals", "weapons", "mushrooms", "bugs", "space", "undersea", "dice", "hearts", "shapes"};

	int counter = 0;
	int randompick;
	// Up to three picks try to avoid "mushrooms" and "dice"; the third pick is kept whatever it
	// is.
	do{
		randompick = Random.Range(0, levels.Length);
		counter++;
		}while(counter < 3 && (levels[randompick] == "mushrooms" || levels[randompick] == "dice"));
		
	// Loads every prefab under that theme's Resources folder and spawns the first at (99, 99, 99).
	GameObject[] _dynamicBG = Resources.LoadAll<GameObject>("prefabs/" + levels[randompick]);
	dynamicBG = Instantiate(_dynamicBG[0], new Vector3(99,99,99), transform.rotation);
	Vector3 v3Pos = new Vector3(0.09f, 0.1f, 1f);
	// Places the shop logo at 9% and 10% of the splash camera's viewport, one unit in front of it.
	shopLogoGO.transform.position = splashCam.ViewportToWorldPoint(v3Pos);
	Color prisaviaLogoColor = prisaviaLogo.renderer.material.color;
	prisaviaLogo.SetActive(true);
	bigCube.SetActive(false);
	for(int i = 0; i < cubeButtons.Length; i++) {
		cubeButtons[i].SetActive(false);
	}
	float wait = 3;
	// Each wait loop counts down in 0.1 s steps, so a wait of 3 lasts about three seconds unless
	// skipSplash is set.
	while(wait > 0 && !skipSplash){
	wait -= 0.1f;
	yield return new WaitForSeconds(0.1f);
	if(Input.GetMouseButton(0)){
	skipSplash = true;
	}
	}
	startSplash = true;
	iTween.ScaleTo(prisaviaLogo, iTween.Hash("scale", new Vector3(7.734314f, 1.8717f, 3), "time",4, "easetype" , "linear"));
	iTween.MoveTo(prisaviaLogo, iTween.Hash("position", new Vector3(-0.1f, 0.95f, 0), "time",4, "easetype" , "linear"));
	wait = 3;
	while(wait > 0 && !skipSplash){
	wait -= 0.1f;
	yield return new WaitForSeconds(0.1f);
	}
	cAudio.PlayOneShot("SFX", splashSounds[0], 1f);

	wait = 3;
	while(wait > 0 && !skipSplash){
	wait -= 0.1f;
	yield return new WaitForSeconds(0.1f);
	}
	cAudio.PlayOneShot("SFX", splashSounds[4], 1f);
	float newAlpha = 0f;
	// Fades the logo over up to 100 steps of 0.01 alpha, about ten seconds.
	for(int i = 0; i < 100 && !skipSplash; i ++){
	prisaviaLogo.renderer.material.color = new Color(prisaviaLogoColor.r, prisaviaLogoColor.g, prisaviaLogoColor.b, 1f- newAlpha);
	newAlpha += 0.01f;
	yield return new WaitForSeconds(0.1f);
	if(Input.GetMouseButton(0)){
	skipSplash = true;
	}
	}
	if(!skipSplash) {
		wait = 3;
		while(wait > 0 && !skipSplash){
		wait -= 0.1f;
		yield return new WaitForSeconds(0.1f);
			if(Input.GetMouseButton(0)){
			skipSplash = true;
			}
		}
	}
	if(!skipSplash){
	bigCube.SetActive(true);
	iTween.MoveFrom(bigCube, iTween.Hash("y", 5f, "time",2, "easetype" , "spring"));
	cAudio.PlayOneShot("SFX", splashSounds[3], 1f);
	wait = 4;
	while(wait > 0 && !skipSplash){
	wait -= 0.1f;
	yield return new WaitForSeconds(0.1f);
	if(Input.GetMouseButton(0)){
	skipSplash = true;
	}
	}
	}
	if(!skipSplash){
		for(int i = 0; i < cubeButtons.Length; i++) {
			cubeButtons[i].SetActive(true);
			cAudio.PlayOneShot("SFX", splashSounds[1], 2f);
			iTween.MoveFrom(cubeButtons[i], iTween.Hash("y", 5f, "time", 2, "easetype", "easeOutBounce"));
			wait = 1;
			while(wait > 0 && !skipSplash){
				wait -= 0.1f;
				yield return new WaitForSeconds(0.1f);
				if(Input.GetMouseButton(0)){
					skipSplash = true;
				}
			}
		}
	}
	// Runs whether or not the splash was skipped, so a skip lands in the same final menu state.
	shopLogoGO.SetActive(true);
	iTween.MoveFrom(shopLogoGO, iTween.Hash("y", -2, "time",2, "easetype" , "spring"));
	skipSplash = true;
	prisaviaLogo.SetActive(false);
	bigCube.SetActive(true);
	shopLogoGO.SetActive(true);
	for(int i = 0; i < cubeButtons.Length; i++) {
		cubeButtons[i].SetActive(true);
	}
	_mainScrpt.menu_AS = cAudio.Play("Music",_mainScrpt.songs[0], true);
}
void Update() {
if(splashCam.depth == -1 && dynamicBG.activeSelf){

	dynamicBG.SetActive(false);
}
if(splashCam.depth == 1f && !dynamicBG.activeSelf){
	dynamicBG.SetActive(true);
}

}
}
