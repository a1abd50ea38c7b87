/*
 * Drives the stage-select menu: a click raises the menu camera, flies in the level-select title
 * and back button, and two seconds later turns on swipe handling in Update. The chosen stage lives
 * in the static menuSelector (0 is the tutorial, up to 10), mirrored in menuSelectorOLD and in the
 * scroll rect position as selector / 10. trySnap waits for a swipe to settle, rounds the position
 * to a stage and pushes it to mainScript and the matching locked script. StartLevel swaps cameras
 * and starts the tutorial or a stage coroutine on mainScript.
 */
using UnityEngine;
using System.Collections;

public class newGame : MonoBehaviour {

	public UnityEngine.UI.ScrollRect cubeScrollRect;
	public float scrollRectPos;
	public Camera playCam;
	public Camera menuCam;
	float menuCamOrigin;
	public mainScript _mainScrpt;
	private Vector3 startPos;
	public bool selectionMenuUp;
    /// <summary>
    /// Static, so the chosen stage survives this component being disabled or recreated; OnEnable
    /// and SelectTutorialOrStageOne read it.
    /// </summary>
    public static int menuSelector;
    private float _menuSelFloat;
	public GameObject levelSelectText;
	public TextMesh levelInfoText;
	public string[] levelNames;
	public locked[] lockedScrpt;
	public GameObject playbutton;
    public GameObject backbutton;
	public static newGame Instance = null;

	void Start (){
		Instance = this;

		SelectTutorialOrStageOne();
		XP.Init();

		startPos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		menuCamOrigin = menuCam.transform.localPosition.y;
		playbutton.renderer.material.color = Color.white;
		levelInfoText.renderer.material.color = Color.white;
		XP.UpdatePlayerName();
	}
public bool clicked;
public bool tutPlayed;

void Update(){
	// While a game is in progress this button sits 0.1 units below its start position.
	if(!_mainScrpt.gameInProgress){
		transform.localPosition = startPos;
	}else{
		transform.localPosition = new Vector3(startPos.x, startPos.y - 0.1f, startPos.z);
	}
if(selectionMenuUp){
	touchSwiping();
}
}

public float oldMousePos;
private int menuSelectorOLD;
private bool snapping;
/// <summary>
/// Reapplies the last snapped stage to the scroll rect and mainScript, and clears snapping so the
/// next swipe can start trySnap.
/// </summary>
void OnEnable() {
	snapping = false;
	cubeScrollRect.horizontalNormalizedPosition = menuSelectorOLD / 10f;
	menuSelector = menuSelectorOLD;
	_mainScrpt.SetCurrentStage(menuSelector);
}

/// <summary>
/// A level of -1 keeps mainScript's current stage; stage 0 starts the tutorial coroutine and any
/// other stage the newGame coroutine, both started by name on mainScript so they run on that
/// object.
/// </summary>
public void StartLevel(int level = -1) {
	menuCam.depth = -1;
	playCam.depth = 1;
	_mainScrpt.canPlay = false;
	_mainScrpt.theme_AS.volume = 0;

	if(level != -1) {
		_mainScrpt.SetCurrentStage(level);
	}
	
	if(_mainScrpt.currentStage == 0){	
		_mainScrpt.StartCoroutine("startTutorial");
        Analytics.SimpleEvent("Tutorial Started", 1);
	}else{
		_mainScrpt.StartCoroutine("newGame");
	}
	iTween.MoveTo(menuCam.gameObject, iTween.Hash("y", menuCamOrigin, "time", 3, "easetype", "spring"));
	selectionMenuUp = false;
	levelSelectText.SetActive(false);
	levelSelectText.transform.position = new Vector3(-15f, levelSelectText.transform.position.y, levelSelectText.transform.position.z);
    backbutton.transform.position = new Vector3(2.9f, -2.6f, -9);
}

/// <summary>
/// Acts only when no stage beyond the tutorial is selected; a missing or unparsable "tutPlayed"
/// preference leaves tutPlayed false and selects the tutorial.
/// </summary>
private void SelectTutorialOrStageOne() {
	if(menuSelector > 0)
		return;

	bool.TryParse((PlayerPrefs.GetString("tutPlayed")), out tutPlayed);
	if(!tutPlayed){
		cubeScrollRect.horizontalNormalizedPosition = 0f;
		menuSelector = 0;
		levelInfoText.text = "Tutorial";
	} else {
		cubeScrollRect.horizontalNormalizedPosition = 0.1f;
		menuSelector = 1;
		levelInfoText.text = "Stage 1: " + _mainScrpt.stagesList[0].themeName;
		lockedScrpt[1].skipTut();
	}
	_mainScrpt.SetCurrentStage(menuSelector);
}

/// <summary>
/// Ignored while the shop or debug console is open; selectionMenuUp is set only after the
/// two-second wait, so swiping stays off while the camera is still moving.
/// </summary>
IEnumerator OnMouseDown() {
	if(Shop.instance.openShop || Opencoding.Console.DebugConsole.IsVisible)
		yield break;

	this._mainScrpt.onGRscreen = false;
	SelectTutorialOrStageOne();

	Analytics.FirstInteraction("New Game");
	Analytics.SimpleEvent("Screen Visit", "Stage Select");
	if(_mainScrpt.gameInProgress){
		Analytics.Event("Stage Quit", new System.Collections.Generic.Dictionary<string, object>(){
            {"Time", _mainScrpt.time}, {"Moves", _mainScrpt.moves}, 
            {"Stage", "" + _mainScrpt.currentStage + "." + _mainScrpt.substage}
        });
	}

	iTween.MoveTo(menuCam.gameObject, iTween.Hash("y", 10f, "time", 3, "easetype", "spring"));
	levelSelectText.SetActive(true);
	levelSelectText.transform.position = new Vector3(-15f, levelSelectText.transform.position.y, levelSelectText.transform.position.z);
	iTween.MoveTo(levelSelectText, iTween.Hash("x", 0f, "time", 2, "easetype", "spring", "delay", 3));
	StartCoroutine(flyBackButton());
	cAudio.PlayOneShot("SFX", _mainScrpt.soundFx[12], 1f);
	yield return new WaitForSeconds(2f);
	selectionMenuUp = true;
	clicked = false;
	_mainScrpt.DeactivateBoosters();
	_mainScrpt.boosterSelector.EnableAutomaticBoosters();
}
public IEnumerator moveCamBack (){
	yield return new WaitForSeconds(2.5f);
	cAudio.PlayOneShot("SFX", _mainScrpt.soundFx[11], 1f);
		iTween.MoveTo(menuCam.gameObject, iTween.Hash("y", menuCamOrigin, "time", 3, "easetype", "spring"));
		selectionMenuUp = false;
	levelSelectText.SetActive(false);
	levelSelectText.transform.position = new Vector3(-15f, levelSelectText.transform.position.y, levelSelectText.transform.position.z);
}



void tweenOnUpdateCallBack(float newValue) {
	cubeScrollRect.horizontalNormalizedPosition = newValue;
}
/// <summary>
/// Springs the scroll rect back to menuSelectorOLD / 10 through tweenOnUpdateCallBack, called by
/// name on each tween step, and plays the snap sound at a third of its volume and pitch 1.5.
/// </summary>
public void iTweenThis(float _time){
	iTween.ValueTo(gameObject, iTween.Hash(
	"from", cubeScrollRect.horizontalNormalizedPosition, 
	"to", menuSelectorOLD / 10f,
	"time", _time,
	"onupdatetarget", this.gameObject,
	"onupdate", "tweenOnUpdateCallBack",
	"easetype", iTween.EaseType.spring
	));
	AudioSource snapSound = cAudio.Play("SFX", _mainScrpt.soundFx[12], false);
	snapSound.volume /= 3f;
	snapSound.pitch = 1.5f;
}
/// <summary>
/// Polls once a second: waits for a fast scroll or a press, follows the position while pressed or
/// while speed stays above 1000 squared units, then commits. For example a normalized position of
/// 0.34 rounds to stage 3, is clamped to 0..10, and lockedScrpt[3].OnMouseUp is called.
/// </summary>
IEnumerator trySnap() {
	while(cubeScrollRect.velocity.sqrMagnitude < 1000f && !Input.GetMouseButton(0)){
		yield return new WaitForSeconds(1f);
	}
	int levelSnap = menuSelector;
	while(Input.GetMouseButton(0)) {
		levelSnap = Mathf.RoundToInt(cubeScrollRect.horizontalNormalizedPosition * 10f);
		yield return new WaitForSeconds(1f);
	}
	
	while(cubeScrollRect.velocity.sqrMagnitude > 1000f) {
		levelSnap = Mathf.RoundToInt(cubeScrollRect.horizontalNormalizedPosition * 10f);
		yield return new WaitForSeconds(1f);
		if(Input.GetMouseButton(0)) {
			while(Input.GetMouseButton(0)) {
				levelSnap = Mathf.RoundToInt(cubeScrollRect.horizontalNormalizedPosition * 10f);
				yield return new WaitForSeconds(1f);
			}
		}
	}
	snapping = false;
	levelSnap = Mathf.Clamp(levelSnap, 0, 10);
	oldMousePos = Input.mousePosition.x;
	menuSelector = levelSnap;
	menuSelectorOLD = levelSnap;
	_mainScrpt.SetCurrentStage(menuSelector);
	lockedScrpt[levelSnap].OnMouseUp();
}
void touchSwiping() {
	// The snapping flag keeps a single trySnap running per swipe; trySnap clears it when it
	// commits.
	if(cubeScrollRect.velocity.x != 0f && !snapping) {
		snapping = true;
		StartCoroutine(trySnap());
	}
	
	if(menuSelectorOLD != menuSelector) {
		menuSelectorOLD = menuSelector;
	}
	if(Input.GetMouseButtonDown(0)) {
		_mainScrpt.SetCurrentStage(menuSelector);
		oldMousePos = Input.mousePosition.x;
	}
}
/// <summary>
/// Resets the back button, then after three seconds bounces it up to y 8.11 with a sound.
/// </summary>
IEnumerator flyBackButton() {
    backbutton.transform.position = new Vector3(2.9f, -2.6f, -9);
    yield return new WaitForSeconds(3);
    iTween.MoveTo(backbutton.gameObject, iTween.Hash("y", 8.11f, "time", 3, "easetype", "easeOutBounce"));
    iTween.RotateTo(backbutton.gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 0f), "time", 3, "easetype", "easeOutBounce", "delay", 0));
    cAudio.PlayOneShot("SFX", _mainScrpt.soundFx[8], 1f);
}
}
