using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Soomla.Store;
using GameEnums;


public class mainScript : MonoBehaviour {
	
	/// <summary>
	/// Per-cube record built by initCubes and indexed by the cube's cubiNumber; it holds the six
	/// face transforms that fixPlaneRotation re-aligns and shows or hides.
	/// </summary>
	private class cubiClass {
        public GameObject cubiGo;
        /// <summary>
        /// Index 0 to 5 of the color fixPlaneRotation found facing front; checkGrid compares it
        /// between neighbours and also uses it directly as the meter index, so it has to stay
        /// within the six meters.
        /// </summary>
        public int colorFacing;
        public Transform upPlane;
        public Transform downPlane;
        public Transform leftPlane;
        public Transform rightPlane;
        public Transform backPlane;
        public Transform frontPlane;
        //
        public int column;
    }
	
	/// <summary>
	/// One leaderboard row as built by _UpdateLeaderBoard from a '|'-separated line; rank is the
	/// 1-based position of the line, score is kept as text and level is parsed to an int.
	/// </summary>
	public struct lb {
		public string uniqueID;
		public string name;
		public string score;
		public int rank;
        public int level;
	}

	public enum SFXEnum {
		MenuNavigationUp = 15,
		CubeChimeSuccess = 18
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Hashtables
    private Hashtable cubeRotateLeft, cubeRotateRight, cubeRotateDown, cubeRotateUp;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Touch detections
    private Vector2 touchPos1, touchPos2;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // List of all cubes
    public GameObject[] cubiArray;
    /// <summary>
    /// Parallel to cubiArray: entry i describes cubiArray[i], and initCubes writes i into each
    /// cubeScript.cubiNumber so a cube GameObject can be mapped back to its entry.
    /// </summary>
    private cubiClass[] cubiInfo;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Selected cube
    private GameObject selectedCubi;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Cube rotations
    int cubex, cubey, cubez;
    /// <summary>
    /// Set when a swipe rotation or a scramble starts and cleared at the end of a full checkGrid
    /// scan; while set, touchSwiping ignores input and CheckInteractivity will not turn interaction
    /// back on.
    /// </summary>
    private bool isRotating;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Grid
    private GameObject[,] grid;
    /// <summary>
    /// Filled by initGrid in the order FindGameObjectsWithTag returned the cells; after each
    /// complete refill falldownAnims sets every entry's cubiLoaded to -1.
    /// </summary>
    private gridScript[] gridScriptArray;
    /// <summary>
    /// Side length of the square grid, the truncated square root of the cube count, so 25 cubes
    /// give 5.
    /// </summary>
    private int gridSquare;
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Scores, combos
    private ObscuredInt _combo;
    /// <summary>
    /// Cascade depth since the last swipe: destroyer increments it once per match pass, while a
    /// swipe, restartplayfield or a bomb or nuke pass resets it, so a value of 2 or more means a
    /// chained match.
    /// </summary>
    public int combo {
        get { return (int)_combo; }
    }
    /// <summary>
    /// Captured in Start before the combo text is parked at the origin; destroyer moves the text
    /// back here before each combo animation.
    /// </summary>
    private Vector3 comboStartPos;
    
    /////////////////////////////////////////////////////////////////////////////////////////////////
    // Game over and other
    private ObscuredBool _gameOver;
    /// <summary>
    /// Raised by doubleCheckGameOver and by stopPlay on substage 1, cleared by newGame,
    /// startTutorial and keepPlaying; while set, Update keeps gameInProgress off.
    /// </summary>
    public bool gameOver {
        get { return _gameOver; }
    }
    #region audio
    //audio
    public AudioSource menu_AS { get; set; }
    /// <summary>
    /// Created muted and stopped in Start; _ChangeStageCoroutine later either switches its clip to
    /// the stage song or cross-fades the menu music into it.
    /// </summary>
    public AudioSource theme_AS { get; set; }
    public AudioSource credits_AS { get; set; }
    public AudioClip themeSong { get; set; }
    #endregion
    //
    private bool touchCube;
    public float tapFingerTimer;
    public GameObject shopGO;
    /// <summary>
    /// Keeps a single pulseColor coroutine on the timer text; pulseColor clears it when its cycle
    /// ends, letting Update start another while the time is still low.
    /// </summary>
    private bool timePulsing;
    private bool movePulsing;
    /// <summary>
    /// True while matched cubes are exploded and refilled: checkGrid returns at once,
    /// CheckInteractivity keeps waiting and StageComplete holds its sequence. Set by destroyer,
    /// restartplayfield and startTutorial, cleared by the final falldownAnims callback and by
    /// startTutorial.
    /// </summary>
    public bool beingDestroyed;
    /// <summary>
    /// While true, the Escape handling in Update cannot raise the quit box.
    /// </summary>
    public bool showingGetReadyScreen { get; set; }
    //audioclips
    public AudioClip[] soundFx;
    /// <summary>
    /// songs[1] is the clip both music sources are created with in Start.
    /// </summary>
    public AudioClip[] songs;
    //particle
    public GameObject explotion;
    public GameObject bombexplotion;
    public GameObject nukeexplotion;
    //combotext
    public Text comboText;
    public SpriteFont[] comboFont;
    //volume
    public int musicVolume;
    public int soundFXVolume;
    /// <summary>
    /// Set when a run or a continue starts; Update clears it once gameOver is raised.
    /// </summary>
    public bool gameInProgress;
    public TextMesh bonusSecs;
    //
    public bool clickOnPlay;
    public GameObject getready_playButton, getready_backButton;
    public GameObject[] gameOverGO;
    /// <summary>
    /// Set by StageComplete to the finished stage's mystery-box count; StageComplete then waits,
    /// polling every 0.1 s, until it is zero.
    /// </summary>
    public ObscuredInt rewardChests;
    /// <summary>
    /// Raised when the last substage of a stage is cleared; StageComplete waits until a tap clears
    /// it and sends the player on through stopPlay.
    /// </summary>
    private ObscuredBool _getReward = false;
    public bool getReward {
        get { return _getReward; }
    }
    //
    public GameObject[] fireworksparticle;
    public ParticleSystem[] levelupParticles;
    /// <summary>
    /// Set by stopPlay when it leaves play on a later substage and cleared when it ends the game on
    /// substage 1.
    /// </summary>
    public bool onGRscreen;
    //
    public bool canPlay;
    /// <summary>
    /// Lets Update start fireWorks only once per completed round; StageComplete clears it for the
    /// next round.
    /// </summary>
    private bool runFireworksOnce;
    /// <summary>
    /// While true, Update keeps forcing canPlay off and will not start another StageComplete.
    /// StageComplete and startTutorial set it; newGame and the end of StageComplete clear it.
    /// </summary>
    public bool roundComplete;
    public GameObject[] getReadyObjects;
    public lootSystem lootSystemScript;
    /// <summary>
    /// droppedDown makes touchSwiping run the first fallbackDown of a round only once and is
    /// cleared by restartplayfield; droppingDown guards fallbackDown against re-entry;
    /// fireworksDone is set by fireWorks and consumed when Update starts StageComplete.
    /// </summary>
    private bool droppedDown, droppingDown, fireworksDone;
    public Material cubiMat, meterMat;
    public back2menu back2menuScrpt;
    /**** METERS ****************************************************************************/
    public Renderer[] cubeSideMeters;
    /// <summary>
    /// Each background copies wobbleTarget's rotation while its meter shows full and is set back to
    /// zero rotation at the start of every round.
    /// </summary>
    public Renderer[] meterBG;
    /// <summary>
    /// Displayed fill per color, climbing toward meter_amount by one unit per second in Update and
    /// drawn as previous_meter_amount times meter_chunk radians.
    /// </summary>
    private ObscuredFloat[] previous_meter_amount = new ObscuredFloat[6];
    /// <summary>
    /// Target fill per color, counted in matched cubes and raised by checkGrid; reset to 0 at each
    /// round start.
    /// </summary>
    private ObscuredFloat[] meter_amount = new ObscuredFloat[6];
    /// <summary>
    /// Latches when the displayed fill reaches amountNeeded, so the sound and ring particles fire
    /// once; the all-meters-full test in Update reads this latch.
    /// </summary>
    private bool[] meter_is_full = new bool[6];
    /// <summary>
    /// Cubes needed to fill one meter, taken from the stage's cubesNeededToFillMeters by
    /// _ChangeStageCoroutine; initMeters divides by it.
    /// </summary>
    private ObscuredInt amountNeeded = 5/*metermax*/;
    /// <summary>
    /// True when a meter's target, not its displayed fill, has reached amountNeeded; Update uses it
    /// to decide whether game over is still possible.
    /// </summary>
    private bool[] metersFull = new bool[6];
    /// <summary>
    /// One full turn in radians; a meter is drawn full when its clipping angle reaches this value.
    /// </summary>
    private float meter_full = 2 * Mathf.PI;
    public ParticleSystem[] ringparticles;
    //
    public GameObject wobbleTarget;
    /**** CAN GAMEOVER? *********************************************/
    private ObscuredFloat meter_chunk;
    /// <summary>
    /// Recomputed each frame during play: true when some meter's target is still short while
    /// nothing is destroyed, checked or locked, false when all targets are reached or a busy state
    /// cuts the scan short. Both Update and doubleCheckGameOver require it before ending a game.
    /// </summary>
    public bool canGameOver;
    /// <summary>
    /// Keeps gameOverRoutine from running twice; cleared at the end of that routine.
    /// </summary>
    private bool gameOverRunning;
    /**** TIMER *****************************************************/
    private ObscuredFloat _time = 120.0f;
    public float pulseSpeed = 0.1f;
    /// <summary>
    /// Whole seconds left, truncated from the float timer, so 12.9 reads as 12.
    /// </summary>
    public int time {
        get { return (int)(float)_time; }
    }
    private ObscuredInt _moves = 120;
    public int moves {
        get { return (int)_moves;}
    }
    public Text timeMesh, movesMesh;
    /// <summary>
    /// Last whole second Update beeped at, so the warning plays once per second; reset to 0 at each
    /// round start.
    /// </summary>
    private int panicTimerLastBeeped;
    /// <summary>
    /// Handle of the latest updateDoublerTimer run, kept so AddDoublerTime can stop it before
    /// starting a fresh one.
    /// </summary>
    private Coroutine doublerTimerCoroutine;
    
    /**** STAGES ****************************************************/
    private ObscuredInt _currentStage = 0;
    /// <summary>
    /// 1-based substage within the current stage; StageComplete advances it and wraps it to 1 after
    /// the stage's last substage.
    /// </summary>
    private ObscuredInt _substage = 1;
    /// <summary>
    /// 1-based stage number; every stage lookup uses currentStage - 1, so a value of 0 makes those
    /// lookups throw.
    /// </summary>
    public int currentStage {
        get { return (int)_currentStage; }
        set { _currentStage = value; }
    }
    public int substage {
        get { return (int)_substage; }
    }
    
    /**** Leaderboard *************************************************/
    public List<mainScript.lb> leaderBoard = new List<mainScript.lb> ();
    public string playername;
    
    /**** SCORE *******************************************************/
    public int score { get { return (int)_score; } }
    /// <summary>
    /// Round score; destroyer adds 10 times the combo per destroyed cube, StageComplete adds time
    /// and move bonuses and, after a finished stage, converts it to XP.
    /// </summary>
    private ObscuredInt _score;
    /****SCORE ON GAME OVER********************************************/
    public GameObject blackscreen;
    public GameObject screenWipe;
    public TextMesh bonus; 
    public TextMesh bonus2;
    public TextMesh stageComplete_mesh, nextStageMesh;
    public Text scoreMesh;
    //getready
    public UnityEngine.UI.Text getReadyDoublerTimeText;
    public UnityEngine.UI.Image[] buffIconImages;
    public UnityEngine.Sprite[] buffIconsSprites;
    public TextMesh totalPoints;
    public TextMesh getready;
    public UnityEngine.UI.Text stagenumber;
    public UnityEngine.UI.Text stagenaam;
    public TextMesh getReadyCuboText;
    //
    public GameObject getreadyBG;
    public Material chestMat;
    public GameObject[] chestObjects;

    /// <summary>
    /// Stage table loaded from Resources by _LoadLevelData; index 0 holds stage 1.
    /// </summary>
    private StageInfo[] _stagesList;
    public StageInfo[] stagesList { get { return _stagesList; } }
    /**** NEW GAME *********************************************************/
    public newGame newGameScrpt;
    //dynamic theme
    public Transform themeHolder;
    public Material checkerBoardMat;
    public GameObject dynamicBG;

    public tutorial tutScrpt;
    /// <summary>
    /// True only between startTutorial and the next newGame; touchSwiping skips its automatic first
    /// drop while it is set.
    /// </summary>
    public bool playingTut { get; private set; }
    public bool completedTut { get; set; }
    /**** INTERACTIVITY **************************************************/
    private bool _canInteract = true;
    /// <summary>
    /// Cleared by destroyer and fallbackDown and only set again by CheckInteractivity;
    /// touchSwiping, StageComplete and the canGameOver scan all check it.
    /// </summary>
    public bool canInteract { get { return _canInteract; } }
    
    /// <summary>
    /// Guard that keeps a single CheckInteractivity running; StageComplete also waits on it.
    /// </summary>
    private bool _checkingInteractivity = false;
    /// <summary>
    /// Keeps Update from starting a second doubleCheckGameOver while one is pending.
    /// </summary>
    private bool doublecheckrunning;
    /**** BACK TO MENU/CUBEMENU ******************************************/
    public GameObject cubeMenu, quitBox;
    /// <summary>
    /// Static so other scripts can raise or dismiss the quit box; Update mirrors it into quitBox
    /// each frame.
    /// </summary>
    public static bool quitBoxUp;
    /// <summary>
    /// Singleton reference set by the first Awake; later copies destroy their GameObject.
    /// </summary>
    public static mainScript instance;

    /**** BOOSTERS ************************************/
    private ObscuredInt cBoosterCubosMultiplier = 1;
    /// <summary>
    /// The four booster flags are switched on by ActivateBooster, which takes one store item when a
    /// flag goes from false to true, and cleared by DeactivateBoosters; destroyer pays their combo
    /// bonuses using the multipliers from SetMultipliers.
    /// </summary>
    private ObscuredBool cBoosterCubosActive = false;
    private ObscuredInt cBoosterMovesMultiplier = 1;
    private ObscuredBool cBoosterMovesActive = false;
    private ObscuredInt cBoosterTimeMultiplier = 1;
    private ObscuredBool cBoosterTimeActive = false;
    private ObscuredInt cBoosterXPMultiplier = 1;
    private ObscuredBool cBoosterXPActive = false;
    /// <summary>
    /// Multiplies the XP each destroyed cube gives; SetMultipliers makes it 1, 2, 3 or 6.
    /// </summary>
    private ObscuredInt XPMultiplier = 1;
    private ObscuredInt cuboMultiplier = 1;
    /// <summary>
    /// doublerActive follows the saved doubler expiry through updateDoublerTimer; triplerActive is
    /// read from the store in SetMultipliers or toggled by a cheat.
    /// </summary>
    private ObscuredBool doublerActive = false;
    private ObscuredBool triplerActive = false;

    /**** MISC *****************************/
    public List<GameObject> destroyList = new List<GameObject>();
    /// <summary>
    /// While true, scrambleOne returns before re-randomizing, so recycled cubes keep their
    /// orientation.
    /// </summary>
    private ObscuredBool comboCheat = false;

    /// <summary>
    /// Leaderboard identity: the Google Play player id once connected, otherwise the device
    /// identifier chosen in GetUniqueName.
    /// </summary>
    public static string uniqueName = null;

    /// <summary>
    /// Both platform checks return false, so Update's quit-box handling always runs.
    /// </summary>
    private bool webPlayer { 
        get {
            return false;
        }
    }
    
    private bool webGLPlayer {
        get {
            return false;
        }
    }

    /// <summary>
    /// Set once the store reports it is initialized; SetMultipliers returns early and InitTripler
    /// defers itself until then.
    /// </summary>
    [HideInInspector]
    public bool soomlaReady = false;
    /// <summary>
    /// Cached store balance of the cubo currency; tmpCubosAmount is the value the on-screen counter
    /// has reached, and addCubos counts it up to CubosAmount.
    /// </summary>
    private ObscuredInt CubosAmount;
    private ObscuredInt tmpCubosAmount;

    public boosterSelect boosterSelector;
    public UnityEngine.UI.Text doublertimeUI;
    /// <summary>
    /// Doubler expiry time; starts at now, which counts as expired, until Start loads the saved
    /// value, and AddDoublerTime extends it.
    /// </summary>
    private System.DateTime doublerDate;

    public SpriteFont cuboAmount;
    /// <summary>
    /// Marks the cubo counter box as slid in, so only one slide-out happens per appearance.
    /// </summary>
    private bool cuboboxOnScreen;

    /****************************************************************/
    /******** STAGE COMPLETE ****************************************/
    /****************************************************************/
    public IEnumerator StageComplete() {
        // Runs the between-rounds sequence after Update sees every meter full. It first waits
        // until interaction is possible, restarting CheckInteractivity each frame (a second start
        // returns at once) and waiting while it runs, so a cascade still in progress finishes
        // before the round is scored.
        while (!canInteract) {
            yield return null;
            StartCoroutine(CheckInteractivity());
            while (_checkingInteractivity) {
                yield return null;
            }
        }

        // roundComplete makes Update hold canPlay off for the rest of this sequence; clearing
        // runFireworksOnce lets the next round's fireworks start again.
        roundComplete = true;
        runFireworksOnce = false;

        back2menuScrpt.HideCube();
        bool isNewLevel = false;
        bool isFinalStage = false;

        Analytics.Event("Stage Complete", new Dictionary<string, object>() {
            { "Stage Completed", currentStage + "." + substage },
            { "Time Remaining", time },
            { "Moves Remaining", moves },
            { "Cubo Booster Used", (bool)cBoosterCubosActive },
            { "Moves Booster Used", (bool)cBoosterMovesActive },
            { "Time Booster Used", (bool)cBoosterTimeActive },
            { "XP Booster Used", (bool)cBoosterXPActive },
            { "Doubler Used", (bool)doublerActive },
            { "Tripler Used", (bool)triplerActive }
        });
        
        // The substage advances before any text is built, so the labels below already show the
        // next one. Example: in a stage with 3 substages, finishing substage 3 gives 4, which is
        // above 3, so the stage is done and the substage wraps to 1.
        _substage++;
        if (substage > _stagesList[(currentStage - 1)].substages) {
            //do new stage stuff
            isFinalStage = isNewLevel = true;
            _substage = 1;
            levelupParticles[0].transform.position = new Vector3(-0.7f, 5.4f, -8.4f); // Super ugly fix to move level up particles further back
            for (int i = 0; i < getReadyObjects.Length; i++) {
                getReadyObjects[i].SetActive(false);
            }
            // A finished stage hands its mystery-box count to lootSystemScript and records it in
            // rewardChests; the sequence later waits for that count to reach zero and for a tap
            // that clears _getReward.
            lootSystemScript.getReward(_stagesList[(currentStage - 1)].rewardMysteryBoxes, currentStage);
            rewardChests = _stagesList[currentStage - 1].rewardMysteryBoxes;
            _getReward = true;
        }
        // Waits at least four seconds in total and also until any destroyer pass has finished.
        yield return new WaitForSeconds(2f);
        while (beingDestroyed) {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(2f);
        //
        chestObjects[0].SetActive(false);
        chestObjects[1].SetActive(false);
        //setting stage info
        if (!playingTut) {
            // The next-stage label is skipped during the tutorial.
            nextStageMesh.text = "Next Stage: " + _stagesList[(currentStage - 1)].themeName + ": " + substage + "/" + _stagesList[(currentStage - 1)].substages;
        }
        getReadyCuboText.text = "" + CubosAmount;
        //Fade to black
        screenWipe.SetActive(true);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        yield return new WaitForSeconds(1.5f);
        Fader.Instance.Fade(ScreenFaderComponents.Enumerators.FadeDirection.In, 1f);
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.HORIZONTAL_RIGHT);
        //
        yield return new WaitForSeconds(5f);
        getreadyBG.SetActive(true);
        StartCoroutine("scrollGetReadyBg");
        DeactivateBoosters();
        boosterSelector.EnableAutomaticBoosters(true);
        Fader.Instance.FadeOut(2f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.75f);
        // _ChangeStageCoroutine replaces the background instance; Unity reports a destroyed object
        // as null through its overloaded equality, so this waits until a background exists.
        while (dynamicBG == null) {
            yield return null;
        }
        yield return new WaitForSeconds(2.3f);
        Fader.Instance.StopAllFadings();
        yield return null;
        screenWipe.SetActive(false);
        //bonus stuff
        stageComplete_mesh.text = "Stage Complete";
        totalPoints.text = "Score: " + score;
        // Each remaining second and each remaining move is worth 10 points, so 30 seconds left
        // shows a time bonus of 300.
        bonus.text = "Time Bonus: " + (time * 10);
        bonus2.text = "Moves Bonus: " + (moves * 10);
        //slide info in
        yield return new WaitForSeconds(3f);
        getready_playButton.SetActive(true);
        getready_backButton.SetActive(true);
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 7.23, "time", 1.5f, "easeType", "easeOutBounce"));
        //wait here
        yield return new WaitForSeconds(3f);
        // After a finished stage the cubes are parked above the grid while the tally runs.
        if (isNewLevel) {
            resetplayfield();
        }

        /*  TIME/MOVES BONUS    */
        //   counting down
        //time
        int seconds = time;
        int _downCounter = seconds * 10;
        while (seconds > 0) {
            seconds--;
            _score += 10;
            totalPoints.text = "Score: " + score;
            _downCounter = Mathf.Clamp(_downCounter - 10, 0, seconds * 10);
            timeMesh.text = "" + seconds;
            bonus.text = "Time Bonus: " + _downCounter;
            cAudio.PlayOneShot("SFX", soundFx[0], 1f);
            yield return new WaitForSeconds(0.06f);
            if (Input.GetMouseButton(0) || clickOnPlay) {
                _score += seconds * 10;
                _time = seconds = 0;
                bonus.text = "Time Bonus: 0";
                _score += moves * 10;
                _moves = 0;
                bonus2.text = "Moves Bonus: 0";
                totalPoints.text = "Score: " + score;
            }
        }
        if (!clickOnPlay) {
            yield return new WaitForSeconds(1f);;
        }
        // Pays the moves bonus the same way, one move and 10 points per tick, with the same skip.
        _downCounter = moves * 10;
        //moves
        while (moves > 0) {
            _moves = Mathf.Clamp(moves - 1, 0, moves);
            _score += 10;
            totalPoints.text = "Score: " + score;
            _downCounter -= 10;
            movesMesh.text = "" + moves;
            bonus2.text = "Moves Bonus: " + _downCounter;
            cAudio.PlayOneShot("SFX", soundFx[0], 1f);
            yield return new WaitForSeconds(0.06f);
            if (Input.GetMouseButton(0) || clickOnPlay) {
                _score += moves * 10;
                _moves = 0;
                bonus2.text = "Moves Bonus: 0";
                totalPoints.text = "Score: " + score;
            }
        }
        if (!clickOnPlay) {
            yield return new WaitForSeconds(2f);
        }
       
        //turn off timer, turn on points a bit
        while (_score > 0 && isFinalStage) {
            //score goes down!
            _score -= 10;
            // Together with the subtraction above, each tick removes 11 points, so 500 becomes
            // 489; the clamp stops the score at 0.
            _score = Mathf.Clamp(score - 1, 0, score);
            totalPoints.text = "Score: " + _score;
            //add xp here
            XP.xp += 1 * _stagesList[(currentStage - 1)].multiplier;
            cAudio.PlayOneShot("SFX", soundFx[0], 2f);
            yield return new WaitForSeconds(0.03f);

            if (Input.GetMouseButton(0) || clickOnPlay) {
                // Skipping converts the rest at one XP per whole 10 points: 489 with a multiplier
                // of 2 gives 48 * 2 = 96 XP, since the division is integer.
                XP.xp += (score / 10 * _stagesList[(currentStage - 1)].multiplier);
                _score = 0;
                totalPoints.text = "Score: " + _score;
            }
        }
        // Runs after the XP conversion; _SubmitHighscore sends XP, not this round's score.
        _SubmitHighscore();
        tapFingerTimer = Time.time;
        while (rewardChests > 0) {
            yield return new WaitForSeconds(0.1f);;
        }
        yield return new WaitForSeconds(1f);
        // A tap while the reward is shown calls stopPlay; the substage is back at 1 here, so
        // stopPlay ends the game and returns to the menu, after which the chests are hidden.
        while (_getReward) {
            yield return null;
            if (Input.GetMouseButtonDown(0)) {
                _getReward = false;
                stopPlay();
                yield return new WaitForSeconds(3f);
                lootSystemScript.disableChests();
                yield return new WaitForSeconds(5f);
            }
        }
        for (int i = 0; i < getReadyObjects.Length; i++) {
            getReadyObjects[i].SetActive(true);
        }
        // A finished stage ends the coroutine here; only a substage inside a stage goes on to the
        // next round below.
        if (isFinalStage) {
            yield break;
        }
        // Waits for startPlay to set clickOnPlay.
        while (!clickOnPlay) {
            yield return new WaitForSeconds(0.1f);;
        }
        ActivateBoosters();
        panicTimerLastBeeped = 0;
        // Each substage past the first loses 10 moves and 10 seconds: 60 starting moves at
        // substage 3 leave 40. _ChangeStageCoroutine sets the same values again.
        _moves = _stagesList[(currentStage - 1)].startingMoves - (10 * (substage - 1));
        _time = _stagesList[(currentStage - 1)].startingTime - (10 * (substage - 1));
        timeMesh.text = "" + time;
        movesMesh.text = "" + moves;
        // Empties the meters, straightens their backgrounds and hides the ring particles so the
        // new round starts from zero.
        for (int i = 0; i < 6; i++) {
            previous_meter_amount[i] = 0;
            meter_amount[i] = 0;
            meter_is_full[i] = false;
            meterBG[i].transform.localEulerAngles = Vector3.zero;
            ringparticles[i].gameObject.SetActive(false);
        }
        // Started without waiting, so label, timer and meter setup run alongside the fades below.
        StartCoroutine(_ChangeStageCoroutine(isNewLevel));
        //fade to black again!
        screenWipe.SetActive(true);
        Fader.Instance.Fade(ScreenFaderComponents.Enumerators.FadeDirection.Out, 1f);
        yield return new WaitForSeconds(1f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        Fader.Instance.FadeIn(3f);
        yield return new WaitForSeconds(3f);
        getreadyBG.SetActive(false);
        // Cleared after the fade so the next StageComplete's bonus tally is not skipped straight
        // away.
        clickOnPlay = false;
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 0));
        Fader.Instance.FadeOut(3f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        yield return new WaitForSeconds(3f);
        screenWipe.SetActive(false);
        if (isNewLevel) {
            restartplayfield();
        }
        //start game here
        canPlay = true;
        // Clearing roundComplete lets Update detect the next full set of meters and stop forcing
        // canPlay off.
        roundComplete = false;
        back2menuScrpt.ShowCube();
        inventory.instance.MoveIn();
    }

    /****************************************************************/
    /******** NEW GAME **********************************************/
    /****************************************************************/
    public IEnumerator newGame() {
        //stop all coroutines/actions
        StopCoroutine("StageComplete");
        // Starts a fresh run of the selected stage: it stops a pending StageComplete (which Update
        // starts by name, so stopping by name works), resets score, substage, XP, timers and
        // meters, shows the stage's get-ready screen, waits for play to be clicked, then charges
        // boosters and drops a newly scrambled board.
        Fader.Instance.StopAllFadings();

        //STAGE/SUBSTAGE VARIABLES HERE
        playingTut = false;
        tutScrpt.HideTutorial();

        // Keeps Escape from raising the quit box until the get-ready screen is gone near the end
        // of this coroutine.
        showingGetReadyScreen = true;
        getready_playButton.SetActive(true);
        getready_backButton.SetActive(true);
        for (int i = 0; i < gameOverGO.Length; i++) {
            gameOverGO[i].SetActive(false);
        }
        levelupParticles[0].transform.position = new Vector3(2.5f, 3.6f, -1.4f); // Super ugly fix to move level up particles further back
        //clear playfield
        resetplayfield();
        roundComplete = false;
        //buttons and animations
        gameInProgress = true;
        _score = 0;
        _substage = 1;
        _gameOver = false;
        XP.Init();
        //moving info offscreen
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 6));
        //resetting score/timers/moves
        _moves = _stagesList[(currentStage - 1)].startingMoves;
        _time = _stagesList[(currentStage - 1)].startingTime;
        timeMesh.text = "" + time;
        movesMesh.text = "" + moves;
        for (int i = 0; i < 6; i++) {
            previous_meter_amount[i] = 0;
            meter_amount[i] = 0;
            meter_is_full[i] = false;
            meterBG[i].transform.localEulerAngles = Vector3.zero;
            ringparticles[i].gameObject.SetActive(false);
        }
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 6));
        // newlevel is true, so theme textures, music and background load while the screen fades.
        StartCoroutine(_ChangeStageCoroutine(true));
        /////FADE OUT/////
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        yield return new WaitForSeconds(0.5f);
        Fader.Instance.Fade(ScreenFaderComponents.Enumerators.FadeDirection.In, 1f);
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.HORIZONTAL_RIGHT);
        //
        //show all levels
        getreadyBG.SetActive(true);
        nextStageMesh.text = "Next Stage: " + _stagesList[(currentStage - 1)].themeName + ": " + substage + "/" + _stagesList[(currentStage - 1)].substages;
        getReadyCuboText.text = "" + CubosAmount;
        stageComplete_mesh.text = _stagesList[(currentStage - 1)].themeName;
        bonus.text = "Stages: " + _stagesList[(currentStage - 1)].substages;
        bonus2.text = "Match " + _stagesList[(currentStage - 1)].cubesNeededToFillMeters + " cubes\nto fill meters";
        totalPoints.text = "Reward:";

        chestObjects[0].SetActive(true);
        // A stage rewarding one box shows the first chest object, any other count shows the
        // second; both use the stage's box texture.
        if (_stagesList[(currentStage - 1)].rewardMysteryBoxes == 1) {
            chestObjects[0].SetActive(true);
            chestObjects[1].SetActive(false);
        } else {
            chestObjects[0].SetActive(false);
            chestObjects[1].SetActive(true);
        }
        chestMat.mainTexture = _stagesList[currentStage - 1].mysteryBoxTexture;
        //
        Fader.Instance.FadeOut(2f);
        // Same wait as in StageComplete: the get-ready screen needs the background instance
        // created by _ChangeStageCoroutine.
        while (dynamicBG == null) {
            yield return null;
        }
        yield return new WaitForSeconds(2.3f);
        Fader.Instance.StopAllFadings();
        yield return null;
        screenWipe.SetActive(false);
        StartCoroutine("scrollGetReadyBg");
        //
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 7.23f, "time", 1.5f, "easeType", "easeOutBounce"));
        /////FADE IN COMPLETE/////
        yield return new WaitForSeconds(6f);
        // Polls once per second until startPlay sets clickOnPlay.
        while (!clickOnPlay) {
            yield return new WaitForSeconds(1f);
        }
        clickOnPlay = false;
        // Boosters are charged only after play is clicked.
        ActivateBoosters();
        panicTimerLastBeeped = 0;
        /**** Analytic: Stage Started ****/
        Analytics.Event("Stage Start", new Dictionary<string, object>() {
            { "Stage Started", currentStage + "." + substage },
            { "Cubo Booster Active", (bool)cBoosterCubosActive },
            { "Moves Booster Active", (bool)cBoosterMovesActive },
            { "Time Booster Active", (bool)cBoosterTimeActive },
            { "XP Booster Active", (bool)cBoosterXPActive },
            { "Doubler Active", (bool)doublerActive },
            { "Tripler Active", (bool)triplerActive }
        });

        //showing cube menu
        screenWipe.SetActive(true);
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_DOWN);
        Fader.Instance.FadeIn(2f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.75f);
        yield return new WaitForSeconds(1f);
        back2menuScrpt.ShowCube();

        //
        yield return new WaitForSeconds(3f);
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 1.5f, "easeType", "easeOutBounce"));
        getready_playButton.SetActive(false);
        getready_backButton.SetActive(false);
        StopCoroutine("scrollGetReadyBg");
        getreadyBG.SetActive(false);
        //waiting before fading to black
        yield return new WaitForSeconds(0.5f);
        //fade to black
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_UP);
        Fader.Instance.FadeOut(2f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        yield return new WaitForSeconds(2f);
        // Waits until the fader reports it has fully faded out before swapping the board.
        while (Fader.Instance.State != ScreenFaderComponents.Enumerators.FadeState.OutEnd) {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        Fader.Instance.StopAllFadings();
        screenWipe.SetActive(false);
        // restartplayfield scrambles and parks the cubes with beingDestroyed set; once canPlay is
        // true, touchSwiping sees droppedDown false and drops them into the grid, and the drop's
        // final callback clears beingDestroyed and runs the first checkGrid.
        restartplayfield();
        canPlay = true;
        showingGetReadyScreen = false;
        yield return new WaitForSeconds(3f);
        cubeMenu.SetActive(false);
        inventory.instance.MoveIn();
    }

    /// <summary>
    /// Starts _CrossFade and returns at once; the volumes change over the following frames.
    /// </summary>
    public void CrossFade(AudioSource oldAS, AudioSource newAS, float time = 2f) {
        StartCoroutine(_CrossFade(oldAS, newAS, time));
    }
    /// <summary>
    /// Ramps oldAS down and newAS up linearly toward the current Music label volume, on unscaled
    /// time so a changed timeScale does not slow it. Example: fadeTime 2 and Music 0.5, at 0.5 s
    /// oldAS is 0.375 and newAS 0.125. Each source only moves in its own direction (old only while
    /// above 0, new only while below the maximum), and both are set to exactly 0 and the maximum at
    /// the end.
    /// </summary>
    private IEnumerator _CrossFade(AudioSource oldAS, AudioSource newAS, float fadeTime) {
        float maxVolume = cAudio.GetVolume("Music");
        if (!newAS.isPlaying) {
            newAS.Play();
        }
        //
        float elapsedTime = 0.0f;
        float percentComplete = 0f;
        while (elapsedTime < fadeTime) {
            percentComplete = Mathf.Clamp01(elapsedTime / fadeTime);
            if (oldAS.volume > 0) {
                oldAS.volume = maxVolume * (1 - (percentComplete));
            }
            if (newAS.volume < maxVolume) {
                newAS.volume = maxVolume * (percentComplete);
            }
            yield return 0;
            elapsedTime += Time.unscaledDeltaTime;
        }
        oldAS.volume = 0;
        newAS.volume = maxVolume;
    }

    /// <summary>
    /// Starts _FadeMusic and returns at once.
    /// </summary>
    private void FadeMusic(AudioSource source, bool fadeIn = false, float fadeTime = 2f) {
        StartCoroutine(_FadeMusic(source, fadeIn, fadeTime));
    }
    /// <summary>
    /// Returns at once when the source is already at the target volume. Otherwise the volume
    /// follows the fraction of fadeTime elapsed, starting from full Music volume or silence rather
    /// than from the current volume, and the loop ends after the frame where the fraction reaches
    /// 1, leaving exactly 0 or the full volume.
    /// </summary>
    private IEnumerator _FadeMusic(AudioSource source, bool fadeIn, float fadeTime) {
        float maxVolume = cAudio.GetVolume("Music");
        if (fadeIn && source.volume == maxVolume) {
            yield break;
        }
        if (!fadeIn && source.volume == 0) {
            yield break;
        }
        //
        float elapsedTime = 0.0f;
        float percentComplete = 0f;
        while (percentComplete < 1) {
            percentComplete = Mathf.Clamp01(elapsedTime / fadeTime);
            if (fadeIn) {
                source.volume = maxVolume * percentComplete;
            } else {
                source.volume = maxVolume * (1 - (percentComplete));
            }
            yield return 0;
            elapsedTime += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Starts _SwitchTrackCoroutine and returns at once.
    /// </summary>
    public void SwitchTrack(AudioSource audioSource, AudioClip newTrack, float fadeTime = 2f) {
        StartCoroutine(_SwitchTrackCoroutine(audioSource, newTrack, fadeTime));
    }
    /// <summary>
    /// Fades the source out over 2 s, waits until its volume is 0, then swaps in the looping clip,
    /// starts it if stopped and fades it back in over 2 s; the clip is replaced only after the
    /// volume reaches 0, and if it never does the coroutine keeps waiting.
    /// </summary>
    private IEnumerator _SwitchTrackCoroutine(AudioSource aSource, AudioClip newClip, float fadeTime) {
        FadeMusic(aSource, false, 2f);
        while (aSource.volume > 0f) {
            yield return null;
        }
        //
        aSource.clip = newClip;
        aSource.loop = true;
        if (!aSource.isPlaying) { aSource.Play(); }
        FadeMusic(aSource, true, 2f);
    }

    /// <summary>
    /// Applies the current stage and substage: labels, time and moves with the 10-per-substage
    /// reduction, and cubes per meter. initMeters has to follow the amountNeeded assignment because
    /// it divides a full turn by that value. With newlevel it also loads the theme textures, waits
    /// six frames, changes the music and replaces the background instance. Callers start it without
    /// waiting on it.
    /// </summary>
    private IEnumerator _ChangeStageCoroutine(bool newlevel) {
        stagenumber.text = substage + " / " + _stagesList[(currentStage - 1)].substages;
        stagenaam.text = _stagesList[(currentStage - 1)].themeName;
        _time = _stagesList[(currentStage - 1)].startingTime - (10 * (substage - 1));
        _moves = _stagesList[(currentStage - 1)].startingMoves - (10 * (substage - 1));
        amountNeeded = _stagesList[(currentStage - 1)].cubesNeededToFillMeters;
        initMeters();
        if (newlevel) {
            #region new_level
            //texture setup
            cubiMat.mainTexture = Resources.Load<Texture2D>("cubeSets/" + _stagesList[(currentStage - 1)].themePrefab.name + "/" + _stagesList[(currentStage - 1)].themePrefab.name);
            meterMat.mainTexture = Resources.Load<Texture2D>("meters/" + _stagesList[(currentStage - 1)].themePrefab.name + "/atlas");
            for (int i = 0; i < 6; i++) {
                yield return new WaitForEndOfFrame();
            }

            //change music
            if (theme_AS.clip != _stagesList[(currentStage - 1)].themeSong) {
                themeSong = _stagesList[(currentStage - 1)].themeSong;
                if (menu_AS.volume > 0) {
                    FadeMusic(menu_AS, false, 2f);
                }
                SwitchTrack(theme_AS, themeSong, 2f);
            } else {
                CrossFade(menu_AS, theme_AS, 2f);
            }

            //////////////
            GameObject _dynamicBG = _stagesList[(currentStage - 1)].themePrefab;
            // The current background is destroyed unless it is the prefab itself, and a new
            // instance is placed at (99, 99, 99); StageComplete and newGame wait for this field to
            // be non-null.
            if (dynamicBG != _dynamicBG) {
                Destroy(dynamicBG);
            }
            dynamicBG = GameObject.Instantiate(_dynamicBG, new Vector3(99f, 99f, 99f), transform.rotation);

            #endregion
        }
        yield return new WaitForSeconds(3f);
    }

    /// <summary>
    /// Handles Dreamlo.OnResult by rebuilding leaderBoard from newline-separated rows whose
    /// '|'-separated fields are read as 0 id, 1 score, 2 level and 3 name. The first row with fewer
    /// than five fields, such as an empty line after the final newline, stops parsing and sets
    /// leaderboardz.weGotScores; if every row has five fields the flag is left untouched. A
    /// non-numeric level makes int.Parse throw, leaving the rows added before it.
    /// </summary>
    private void _UpdateLeaderBoard(string result) {
        leaderBoard.Clear();
        string[] entries = result.Split(new char[]{'\n'});
        for (int i = 0; i < entries.Length; i++) {
            string[] entryInfo = entries[i].Split(new char[] { '|' });
            if (entryInfo.Length < 5) {
                leaderboardz.weGotScores = true;
                return;
            }
            lb tmpLB = new lb();
            tmpLB.rank = i + 1;
            tmpLB.uniqueID = entryInfo[0];
            tmpLB.score = entryInfo[1];
            tmpLB.name = entryInfo[3];
            tmpLB.level = int.Parse(entryInfo[2]);
            leaderBoard.Add(tmpLB);
        }
    }

    /// <summary>
    /// Sends XP rounded to an int, not the round score, with the current level and player name
    /// under uniqueName. Nothing is sent after any score-affecting cheat, in the editor, or while
    /// the name is empty or still the placeholder text.
    /// </summary>
    private void _SubmitHighscore() {
        if (cheated) {
            return;
        }
        if (Application.isEditor) {
            return;
        }
        if (string.IsNullOrEmpty(playername) || playername == "Enter Name") {
            Debug.LogWarning("We should ask for a name for the high score.");
            return;
        }
        Debug.Log("Sending score for player: " + playername);
        Dreamlo.Add(uniqueName, Mathf.RoundToInt(XP.xp), XP.currentLevel, playername);
    }

    /// <summary>
    /// Loads the stage table from the Resources asset StageInfo; Start calls it before any stage
    /// lookup.
    /// </summary>
    void _LoadLevelData() {
        _stagesList = Resources.Load<Stages>("StageInfo").stages;
    }

    /// <summary>
    /// Leaves play from the get-ready or reward screen. On substage 1, which is also where
    /// StageComplete leaves a finished stage, it ends the game and returns to the menu through
    /// back2menuScrpt; on later substages it only marks the get-ready screen and hands over to
    /// back2menuScrpt.
    /// </summary>
    public void stopPlay() {
        canPlay = false;
        StopCoroutine("newGame");
        iTween.PunchScale(getready_backButton, new Vector3(0.1f, 0.4f, 0.1f), 3f);
        if (substage == 1) {
            onGRscreen = false;
            _gameOver = true;
            gameInProgress = false;
            clickOnPlay = false;
            StartCoroutine(back2menuScrpt.OnMouseDown(true, false));
        } else {
            onGRscreen = true;
            back2menuScrpt.OnMouseDownGRS(true);
        }
    }

    /// <summary>
    /// clickOnPlay is polled by newGame and StageComplete to leave the get-ready screen, and while
    /// set it also makes StageComplete's bonus tallies pay out at once.
    /// </summary>
    public void startPlay(bool _clickOnPlay) {
        cAudio.PlayOneShot("SFX", soundFx[17], 1f);
        iTween.PunchScale(getready_playButton, new Vector3(0.1f, 0.4f, 0.1f), 3f);
        clickOnPlay = _clickOnPlay;
    }
    
    /// <summary>
    /// Keeps the first instance as the static singleton; a later copy destroys its GameObject, but
    /// Unity defers Destroy, so the rest of this Awake still runs for that copy.
    /// </summary>
    private void Awake () {
        doublerDate = System.DateTime.Now;
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
        if (shopGO && !shopGO.activeInHierarchy) {
            shopGO.SetActive(true);
        }
        // Sets up the audio labels and their default volumes; the SFX, pitch and Speech labels are
        // also handed a clip from soundFx.
        cAudio.Init();
        cAudio.Load();
        cAudio.CreateLabel("Music", 0.5f);
        cAudio.CreateLabel("SFX", 0.4f, soundFx[0]);
        cAudio.CreateLabel("pitch", 0.4f, soundFx[0]);
        cAudio.CreateLabel("Speech", 0.3f, soundFx[2]);
        //New theme sfx
        cAudio.CreateLabel("Theme SFX", 0.4f);
        // In Unity an AudioSource priority of 0 is the most important, so speech is the last to be
        // cut when voices run out.
        AudioSource speechSource = GameObject.Find("cAudio Speech").GetComponent<AudioSource>();
        speechSource.priority = 0;
        /**/
        playername = PlayerPrefs.GetString("Player Name");
        // The tutorial flag is stored as text; bool.Parse accepts True or False in any case and
        // throws on anything else.
        if (PlayerPrefs.HasKey("tutPlayed")) {
            completedTut = bool.Parse(PlayerPrefs.GetString("tutPlayed"));
        }
	}

    /// <summary>
    /// Subscribes to connection, leaderboard and store events; OnDisable removes exactly the same
    /// handlers.
    /// </summary>
    private void OnEnable() {
        GooglePlayConnection.ActionPlayerConnected += OnConnectedToGooglePlay;
        Dreamlo.OnResult += _UpdateLeaderBoard;

        Soomla.Store.StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
        Soomla.Store.StoreEvents.OnMarketPurchase += OnMarketPurchase;
        Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		Soomla.Store.StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;
    }
	
	private void OnDisable() {
		GooglePlayConnection.ActionPlayerConnected -= OnConnectedToGooglePlay;
		Dreamlo.OnResult -= _UpdateLeaderBoard;

		Soomla.Store.StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
        Soomla.Store.StoreEvents.OnMarketPurchase -= OnMarketPurchase;
        Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		Soomla.Store.StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;
	}

	/// <summary>
	/// Switches the leaderboard identity to the Google Play player id, saves it under UniqueName,
	/// and removes any entry made earlier under the device identifier.
	/// </summary>
	private void OnConnectedToGooglePlay() {
		uniqueName = SA_Singleton<GooglePlayManager>.Instance.player.playerId;
		PlayerPrefs.SetString("UniqueName", uniqueName);
		Debug.Log("Got Unique ID from Google Account (in Connection Callback): " + uniqueName);
		ClearUnityUniqueIdentifier();
	}

	/// <summary>
	/// Marks the store ready, which SetMultipliers and InitTripler wait for, and schedules one
	/// inventory refresh 10 * timeScale seconds later; its completion handler unsubscribes itself,
	/// so multipliers are recomputed once per initialization.
	/// </summary>
	public void OnSoomlaStoreInitialized() {
        soomlaReady = true;
        StoreEvents.OnMarketItemsRefreshFinished += OnMarketItemsRefreshed;
        this.ExecuteLater(
            () => { Soomla.Store.SoomlaStore.RefreshInventory(); },
            10 * Time.timeScale
            );
    }

    public void OnMarketItemsRefreshed(List<MarketItem> marketItems) {
        StoreEvents.OnMarketItemsRefreshFinished -= OnMarketItemsRefreshed;
        SetMultipliers();
    }

    /// <summary>
    /// Logs the sale with the item's price in USD, refreshes the cubo display, re-runs InitTripler
    /// so a bought tripler takes effect, and opens the status box in its success state.
    /// </summary>
    public void OnMarketPurchase(PurchasableVirtualItem item, string purchaseToken, string payload, string orderID) {
        Analytics.Transaction(item.ItemId, (decimal)item.GetPrice(), "USD");
        Shop.UpdateCuboAmount();
        cuboAmount.SetText(CubosAmount.ToString());
        InitTripler();
        openStatusBox.EnableBox(true);
    }

    public void OnMarketPurchaseCancelled(PurchasableVirtualItem item) {
        openStatusBox.EnableBox(false);
    }

	/// <summary>
	/// Logs only increases (delta above 0), while any change to the bomb or nuke balance refreshes
	/// the matching inventory counter.
	/// </summary>
	public void OnGoodBalanceChanged(Soomla.Store.VirtualGood good, int total, int delta) {
		if (delta > 0) {
			string eventName = "Consumable Acquired";
			Dictionary<string, object> eventBody = new Dictionary<string, object>();
			eventBody.Add("Type", good.Name);
			eventBody.Add("Amount Acquired", delta);
			eventBody.Add("Total", total);
			Analytics.Event(eventName, eventBody);
		}
		if (good == StoreGoods.Bomb) {
			inventory.instance.UpdateBombAmount();
		} else if (good == StoreGoods.Nuke) {
			inventory.instance.UpdateNukeAmount();
		}
	}

	/// <summary>
	/// Order matters here: stage data loads before anything reads it, and meters, cubes, grid and
	/// rotation tables are built before touchSwiping starts polling two seconds later at 40 times a
	/// second; the store is initialized before its cubo balance is read.
	/// </summary>
	void Start () {
        ConsoleCommands.Init();
		getready_playButton.SetActive(false);
		getready_backButton.SetActive(false);

		//setup wobble/frame shake
		wobbleTarget.transform.localEulerAngles = new Vector3(0, 0, 342.0f);
		// iTween's RotateBy counts in whole turns, so 0.1 is 36 degrees: z swings from 342 to 18
		// and back every 2 s, and Update copies this rotation onto meters that are full.
		iTween.RotateBy(wobbleTarget, iTween.Hash("z", 0.1f, "time", 2, "easetype", "linear", "looptype", "pingPong"));

        _LoadLevelData();

        // Keeps the screen awake while running; OnApplicationPause and OnApplicationQuit hand
        // control back to the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //Get the menu background tracks to assign to mainscripts
        theme_AS = cAudio.Play("Music", songs[1], true);
        credits_AS = cAudio.Play("Music", songs[1], true);
        theme_AS.priority = 0;
        credits_AS.priority = 0;
        theme_AS.volume = 0f;
        credits_AS.volume = 0f;
        credits_AS.Stop();
        theme_AS.Stop();
        GetUniqueName();
        initMeters();
        initCubes();
        initGrid();
        initHashtables();
        comboStartPos = comboText.transform.position;
        comboText.transform.position = Vector3.zero;
        // touchSwiping is called by name every 0.025 s from 2 s on, rather than from Update.
        InvokeRepeating("touchSwiping", 2f, 0.025f);

        Soomla.Store.SoomlaStore.Initialize(new StoreGoods());
		CubosAmount = Soomla.Store.StoreInventory.GetItemBalance("CurrencyCubo");
        tmpCubosAmount = CubosAmount;
        cuboAmount.SetText(CubosAmount.ToString());
        // Restores the saved doubler expiry; without it doublerDate stays at the time Awake ran,
        // which counts as expired.
        if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("DoublerDate"))) {
            doublerDate = System.DateTime.Parse(ObscuredPrefs.GetString("DoublerDate"));
        }

        // Icons 0 and 2 show the doubler off until updateDoublerTimer decides otherwise;
        // InitTripler sets icons 1 and 3.
        buffIconImages[0].sprite = buffIconsSprites[1];
        buffIconImages[2].sprite = buffIconsSprites[1];
        doublertimeUI.text = string.Empty;
        // The handle is stored so AddDoublerTime can stop this run before starting another.
        doublerTimerCoroutine = StartCoroutine(updateDoublerTimer());
        InitTripler();
	}

    /// <summary>
    /// Restores the system sleep setting while paused and keeps the screen awake again on resume.
    /// </summary>
    void OnApplicationPause( bool paused ) {
        if (paused) {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        } else {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    void OnApplicationQuit() {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Confirms a game over one second after Update first sees time or moves at zero, which leaves
    /// room for a cascade to fill the last meter or for combo boosters to add time or moves. It
    /// rechecks the conditions, stops play, submits the high score if the score is non-zero, and
    /// starts gameOverRoutine unless one is running; the pending flag is cleared in every case so
    /// Update can try again.
    /// </summary>
    IEnumerator doubleCheckGameOver() {
        yield return new WaitForSeconds(1f);
        if (_time <= 0 || moves <= 0) {
            if (canGameOver && canPlay) {
                canPlay = false;
                _gameOver = true;
                if (score != 0) {
                    _SubmitHighscore();
                }
                if(!gameOverRunning) {
                    timeMesh.text = "" + time;
				    movesMesh.text = "" + moves;
                    gameOverRunning = true;
                    StartCoroutine(gameOverRoutine());
                }
            }
        }
        doublecheckrunning = false;
    }

    void Update () {
        // Only starts the delayed check when game over is allowed and play is running;
        // doublecheckrunning keeps a single check pending.
        if (_time <= 0 || moves <= 0) {
            if (canGameOver && canPlay && !doublecheckrunning) {
                doublecheckrunning = true;
                StartCoroutine(doubleCheckGameOver());
            }
        }
        //quit (ANDROID ONLY)
        if (!webPlayer && !webGLPlayer) {
            // Mirrors the static quitBoxUp into the quit box each frame, so other scripts only
            // need to set the flag.
            if (quitBoxUp && !quitBox.activeSelf) {
                quitBox.SetActive(true);
            } else if (!quitBoxUp && quitBox.activeSelf) {
                quitBox.SetActive(false);
            }
            // Escape raises the quit box only on the cube menu: not while playing, not on the
            // get-ready screen and not while the selection menu is up.
            if (Input.GetKeyDown(KeyCode.Escape) && !quitBoxUp && !canPlay && !showingGetReadyScreen && cubeMenu.activeSelf && !newGameScrpt.selectionMenuUp) {
                quitBoxUp = true;
            }
        }
        //_gameover = timer or moves is 0
        if (gameOver) {
            if (gameInProgress) { gameInProgress = false; }
        }
        scoreMesh.text = "" + score + " PTS";
        // Animates each meter toward its target. Example: amountNeeded 5 gives meter_chunk 2π/5 ≈
        // 1.257 rad; a meter raised from 0 to 3 climbs for about 3 s to a clipping angle near 3.77
        // rad, and at 5 the ring closes at 2π. The displayed fill can pass the target by up to one
        // frame's step.
        for (int i = 0; i < 6; i++) {
            if (previous_meter_amount[i] < meter_amount[i]) {
                previous_meter_amount[i] += 1 * Time.deltaTime;
                cubeSideMeters[i].material.SetFloat("_ClippingAngle", ((float)previous_meter_amount[i] * (float)meter_chunk));
            }
            // Once the displayed fill reaches amountNeeded the background wobbles with
            // wobbleTarget, and the latch makes the sound and ring particles start only once.
            if (previous_meter_amount[i] >= amountNeeded) {
                meterBG[i].transform.localEulerAngles = wobbleTarget.transform.localEulerAngles;
                if (!meter_is_full[i]) {
                    meter_is_full[i] = true;
                    cAudio.PlayOneShot("SFX", soundFx[7] , 1f);
                    ringparticles[i].gameObject.SetActive(true);
                }
            }
            // Compares the target rather than the displayed fill, so the game-over check counts a
            // meter as full straight after a match even while it is still animating.
            if (amountNeeded <= meter_amount[i]) {
                metersFull[i] = true;
            } else {
                metersFull[i] = false;
            }
        }
        //
        bool allFull = true;
        // allFull uses the latched displayed state, so the stage completes only after all six
        // rings have visibly closed.
        for (int i = 0; i < 6; i++) {
            if (!meter_is_full[i]) {
                allFull = false;
                break;
            }
        }
        // Keeps play locked for as long as the stage-complete sequence runs.
        if (canPlay && roundComplete) {
            canPlay = false;
        }
        // With every meter full, fireworks start once and input stops; StageComplete is started by
        // name once the fireworks are done and no drop or destroy pass is running, and clearing
        // fireworksDone stops a second start.
        if (allFull && !roundComplete) {
            //check all metersFull to be true
            if (!runFireworksOnce) {
                StartCoroutine(fireWorks());
            }
            runFireworksOnce = true;

            canPlay = false;
            if (!droppingDown && !beingDestroyed && fireworksDone) {
                StartCoroutine("StageComplete");
                fireworksDone = false;
            }
        }
        //Timer section +  moves section
        if (moves <= 15 && moves > 0 && !movePulsing) {
            movePulsing = true;
            StartCoroutine(pulseColor(movesMesh, moves, "moves"));
        }
        if (time <= 16 && time > 0 && !timePulsing) {
            timePulsing = true;
            StartCoroutine(pulseColor(timeMesh, time, "time"));
        }
        if (!allFull && canPlay) {
            // Beeps once per whole second from 15 down to 0; remembering the last beeped second
            // stops repeats within the same second.
            if(time <= 15 && time >= 0 && time != panicTimerLastBeeped) {
                cAudio.Play("SFX", soundFx[20]);
                panicTimerLastBeeped = time;
            }
            timeMesh.text = "" + time;
            // Dividing the scaled frame time by timeScale makes the countdown run in real seconds
            // whatever the time scale; the clamp keeps the timer within 0 to 999 even after
            // booster bonuses.
            _time -= Time.deltaTime / Time.timeScale;
            _time = Mathf.Clamp(_time, 0.0f, 999.0f);
            movesMesh.text = "" + moves;
            bool checkGameOver = false;
            // Game over is possible only while at least one meter's target is short; a busy
            // destroy, check or lock breaks out early and leaves canGameOver false for this frame.
            for (int i = 0; i < 6; i++) {
                if (_checkingInteractivity || beingDestroyed || !canInteract) {
                    break;
                }
                if (!metersFull[i]) {
                    checkGameOver = true;
                    break;
                }
            }
            canGameOver = checkGameOver;
        }
	}
    /***** SELF CONTAINED METHODS *****/

    private void GetUniqueName() {
        // Prefers the Google Play id saved under UniqueName and then removes any leaderboard entry
        // made under the device id. Without it the device identifier is used and remembered under
        // UnityName, so ClearUnityUniqueIdentifier can delete that entry once a Google Play id
        // arrives; UniqueName is written only by OnConnectedToGooglePlay.
        if (PlayerPrefs.HasKey("UniqueName")) {
            uniqueName = PlayerPrefs.GetString("UniqueName");
            ClearUnityUniqueIdentifier();
        } else {
            uniqueName = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString("UnityName", uniqueName);
            Debug.Log("Unique device identifier from Unity is: " + uniqueName);
        }
    }
	
	/// <summary>
	/// Deletes the leaderboard entry stored under the old device id and the key itself, so this
	/// happens at most once.
	/// </summary>
	private void ClearUnityUniqueIdentifier() {
		if (PlayerPrefs.HasKey("UnityName")) {
			Dreamlo.Delete(PlayerPrefs.GetString("UnityName"));
			PlayerPrefs.DeleteKey("UnityName");
		}
	}

    /// <summary>
    /// Sets every meter target to 900, so Update animates each meter to full and completes the
    /// stage; cheated blocks score submission from then on.
    /// </summary>
    public void CheatFillMeters() {
        for (int i = 0; i < meter_amount.Length; i++) {
            meter_amount[i] = 900;
            cheated = true;
        }
    }

    /// <summary>
    /// Flips comboCheat, which makes scrambleOne leave recycled cubes in their current orientation,
    /// and marks the session as cheated.
    /// </summary>
    public void CheatInfiniteCombos() {
        cheated = true;
        comboCheat = !comboCheat;
    }

	/// <summary>
	/// Unlocks one lockedScrpt entry per stage in the table and marks the session as cheated.
	/// </summary>
	public void CheatUnlockAllStages() {
		cheated = true;
		for (int i = 0; i < stagesList.Length; i++) {
			newGameScrpt.lockedScrpt[i].unlocked = true;
		}
	}
    
    /// <summary>
    /// Drops the timer to 10 seconds when above that; it does not mark the session as cheated.
    /// </summary>
    public void CheatLowTimer() {
        if (time > 10) {
            _time = 10;
        }
    }
    /// <summary>
    /// Drops the moves to 5 when above that; it does not mark the session as cheated.
    /// </summary>
    public void CheatLowMoves() {
        if (moves > 5) {
            _moves = 5;
        }
    }

    /// <summary>
    /// Once set, _SubmitHighscore sends nothing for the rest of the session.
    /// </summary>
    private ObscuredBool cheated = false;
    
    /// <summary>
    /// Sets the doubler expiry to now and saves it; the runOnce run of updateDoublerTimer switches
    /// the doubler off and refreshes its display without starting a second repeating timer beside
    /// the existing one.
    /// </summary>
    public void CheatDisableDoubler() {
        doublerDate = System.DateTime.Now;
        ObscuredPrefs.SetString("DoublerDate", doublerDate.ToString());
        SetMultipliers();
        StartCoroutine(updateDoublerTimer(true));
    }
    /// <summary>
    /// Flips the tripler flag and reapplies multipliers and icons; when it is turned off,
    /// SetMultipliers queries the store again and sets it back to true if the Tripler item is
    /// owned.
    /// </summary>
    public void CheatToggleTripler() {
        triplerActive = !triplerActive;
        InitTripler();
    }

    /// <summary>
    /// Fades the text from white to red and back in 0.1 steps, about ten each way, each step
    /// waiting (1 + _target) * 0.01 * timeScale seconds, so lower remaining values pulse faster: at
    /// 10 each step waits 0.11 s, about 2.2 s per cycle. _target is read once at the start, and at
    /// the end the flag named by _targetname is cleared so Update can start the next pulse.
    /// </summary>
    IEnumerator pulseColor(UnityEngine.UI.Text _textmesh, float _target, string _targetname) {
        float _lerpF = 0;
        float _speed = 0;
        while(_lerpF < 1) {
            _textmesh.color = Color.Lerp(Color.white, Color.red, _lerpF);
            _lerpF += 0.1f;
            _speed = (1 + _target) * 0.01f * Time.timeScale;
            yield return new WaitForSeconds(_speed);
        }
        while(_lerpF > 0) {
            _textmesh.color = Color.Lerp(Color.white, Color.red, _lerpF);
            _lerpF -= 0.1f;
            _speed = (1 + _target) * 0.01f * Time.timeScale;
            yield return new WaitForSeconds(_speed);
        }
        if (_targetname == "time") {
            timePulsing = false;
        }
        if (_targetname == "moves") {
            movePulsing = false;
        }
    }

    /// <summary>
    /// Loops the clip at the SFX label volume for three clip lengths, then six more stretches of
    /// three lengths each at 1/2, 1/4, 1/8, 1/16, 1/64 and 1/128 of that volume, with pitch raised
    /// to 1.05 from the 1/4 stretch on; the AudioSource component is destroyed after about 21 clip
    /// lengths.
    /// </summary>
    private IEnumerator winSound() {
        float _vol = cAudio.GetVolume("SFX");
        AudioSource win = cAudio.Play("SFX", soundFx[10], true);
        win.volume = _vol;
        yield return new WaitForSeconds(soundFx[10].length * 3f);
        // volume steps while the win jingle loops; pitch rises slightly from the second step
        float[] volumeDivisors = { 2f, 4f, 8f, 16f, 64f, 128f };
        for (int i = 0; i < volumeDivisors.Length; i++) {
            win.volume = _vol / volumeDivisors[i];
            if (i == 1) {
                win.pitch = 1.05f;
            }
            yield return new WaitForSeconds(soundFx[10].length * 3f);
        }
        Destroy(win);
    }

    /// <summary>
    /// Moves every cube to the same fixed height destroyer uses for matched cubes before the
    /// refill, keeping each cube's x and setting z to 0.
    /// </summary>
    private void resetplayfield() {
        for (int i = 0; i < cubiArray.Length; i++) {
            cubiArray[i].transform.position = new Vector3(cubiArray[i].transform.position.x, 9.725684f, 0f);
        }
    }

    /// <summary>
    /// Clearing droppedDown lets touchSwiping start the drop once play is enabled, and
    /// beingDestroyed is set before scrambling so the checkGrid each scramble schedules returns at
    /// once instead of matching a half-placed board.
    /// </summary>
    private void restartplayfield() {
        droppedDown = false;
        _combo = 0;
        beingDestroyed = true;
        randomScrambler();
        resetplayfield();
    }

    /// <summary>
    /// meter_chunk is the angle one cube adds, a full turn divided by amountNeeded; an amountNeeded
    /// of 0 would make it infinite. Each ring's clipping angle is set to 0 and its offset to three
    /// quarters of a turn, and previous_meter_amount is copied from meter_amount, which callers
    /// reset to 0 beforehand.
    /// </summary>
    void initMeters() {
        meter_chunk = meter_full / amountNeeded;
        for (int i = 0; i < 6; i++) {
			cubeSideMeters[i].material.SetFloat("_ClippingAngle", 0);
            previous_meter_amount[i] = meter_amount[i];
			cubeSideMeters[i].material.SetFloat("_OffsetAngle", (0.75f * meter_full));
        }
    }

	/// <summary>
	/// Builds the four iTween argument tables for quarter turns in world space: left is +90 about
	/// y, right -90 about y, down -90 about x and up +90 about x, each 0.5 s with a bounce; on
	/// completion iTween calls snapping on this GameObject by name.
	/// </summary>
	void initHashtables() {
		cubeRotateLeft = new Hashtable();
        cubeRotateLeft.Add("y", 90);
        cubeRotateLeft.Add("EaseType", "easeOutBounce");
        cubeRotateLeft.Add("time", 0.5f);
        cubeRotateLeft.Add("space", "world");
        cubeRotateLeft.Add("onComplete", "snapping");
        cubeRotateLeft.Add("onCompletetarget", gameObject);
        //Right
        cubeRotateRight = new Hashtable();
        cubeRotateRight.Add("y", -90);
        cubeRotateRight.Add("EaseType", "easeOutBounce");
        cubeRotateRight.Add("time", 0.5f);
        cubeRotateRight.Add("space", "world");
        cubeRotateRight.Add("onComplete", "snapping");
        cubeRotateRight.Add("onCompletetarget", gameObject);
        //Down
        cubeRotateDown = new Hashtable();
        cubeRotateDown.Add("x", -90);
        cubeRotateDown.Add("EaseType", "easeOutBounce");
        cubeRotateDown.Add("time", 0.5f);
        cubeRotateDown.Add("space", "world");
        cubeRotateDown.Add("onComplete", "snapping");
        cubeRotateDown.Add("onCompletetarget", gameObject);
        //Up
        cubeRotateUp = new Hashtable();
        cubeRotateUp.Add("x", 90);
        cubeRotateUp.Add("EaseType", "easeOutBounce");
        cubeRotateUp.Add("time", 0.5f);
        cubeRotateUp.Add("space", "world");
        cubeRotateUp.Add("onComplete", "snapping");
        cubeRotateUp.Add("onCompletetarget", gameObject);
    }

    /// <summary>
    /// Finds the six face children of each cube by name; Transform.Find returns null for a missing
    /// child, which later face lookups would fail on. The cube's 1-based column is stored 0-based.
    /// </summary>
    void initCubes() {
        cubiInfo = new cubiClass[cubiArray.Length];
        for (int i = 0; i < cubiArray.Length; i++) {
            cubiInfo[i] = new cubiClass();
            cubiInfo[i].cubiGo = cubiArray[i];
            cubiInfo[i].upPlane = cubiInfo[i].cubiGo.transform.Find("upPlane");
            cubiInfo[i].downPlane = cubiInfo[i].cubiGo.transform.Find("downPlane");
            cubiInfo[i].leftPlane = cubiInfo[i].cubiGo.transform.Find("leftPlane");
            cubiInfo[i].rightPlane = cubiInfo[i].cubiGo.transform.Find("rightPlane");
            cubiInfo[i].backPlane = cubiInfo[i].cubiGo.transform.Find("backPlane");
            cubiInfo[i].frontPlane = cubiInfo[i].cubiGo.transform.Find("frontPlane");
			cubeScript script = cubiInfo[i].cubiGo.GetComponent<cubeScript>();
			script.cubiNumber = i;
			cubiInfo[i].column = script.column - 1;
        }
    }

    /// <summary>
    /// Uses the first cubiArray.Length objects tagged grid, in whatever order
    /// FindGameObjectsWithTag returns them, and places each by its 1-based horizontal and vertical
    /// fields converted to 0-based indices; fewer tagged objects than cubes makes the loop throw.
    /// </summary>
    void initGrid() {
        gridSquare = (int)Mathf.Sqrt(cubiArray.Length);
        grid = new GameObject[gridSquare, gridSquare];
		gridScriptArray = new gridScript[cubiArray.Length];
        GameObject[] gridArray = GameObject.FindGameObjectsWithTag("grid");
        for (int i = 0; i < cubiArray.Length; i++) {
            gridScript script = gridArray[i].GetComponent<gridScript>();
            gridScriptArray[i] = script;
            int arrayPosHor = script.horizontal - 1;
            int arrayPosVert = script.vertical - 1;
            grid[arrayPosHor, arrayPosVert] = gridArray[i];
        }
    }

	/// <summary>
	/// Scans every row and column of colorFacing values for runs of three or more and collects
	/// their cubes in destroyList: for line i it reads grid[i, j] into gridXarray and grid[j, i]
	/// into gridYarray. destroyList.Contains keeps each cube once and counter counts only newly
	/// added cubes, so a run of four seen from j 0 adds 4 to its meter and the same run seen again
	/// from j 1 adds 0. Three or more collected cubes start destroyer.
	/// </summary>
	void checkGrid() {
		if (beingDestroyed) {
			return;
		}
        for (int i = 0; i < gridSquare; i++) {
            try {
                int[,] gridXarray = new int[gridSquare, 2];
                int[,] gridYarray = new int[gridSquare, 2];

                for (int j = 0; j < gridSquare; j++) {
                    gridScript script = grid[i, j].GetComponent<gridScript>();
                    int gridCubiLoaded = script.cubiLoaded;
                    gridXarray[j, 0] = cubiInfo[gridCubiLoaded].colorFacing;
                    gridXarray[j, 1] = gridCubiLoaded;

                    script = grid[j, i].GetComponent<gridScript>();
                    gridCubiLoaded = script.cubiLoaded;
                    gridYarray[j, 0] = cubiInfo[gridCubiLoaded].colorFacing;
                    gridYarray[j, 1] = gridCubiLoaded;
                }
                for (int j = 0; j < gridSquare; j++) {
                    if (j + 2 < gridSquare) { //x
                        if (gridXarray[j, 0] == gridXarray[j + 1, 0] && gridXarray[j + 1, 0] == gridXarray[j + 2, 0]) {
                            int color = gridXarray[j, 0];
                            int counter = 0;
                            if (!destroyList.Contains(cubiInfo[gridXarray[j, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridXarray[j, 1]].cubiGo);
                                counter += 1;
                            }
                            if (!destroyList.Contains(cubiInfo[gridXarray[j + 1, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridXarray[j + 1, 1]].cubiGo);
                                counter += 1;
                            }
                            if (!destroyList.Contains(cubiInfo[gridXarray[j + 2, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridXarray[j + 2, 1]].cubiGo);
                                counter += 1;
                            }
                            // Extends the run one cell at a time while the color continues, up to
                            // eight cells; each deeper step also has to stay inside the line.
                            if (j + 3 < gridSquare && gridXarray[j + 2, 0] == gridXarray[j + 3, 0]) {
                                if (!destroyList.Contains(cubiInfo[gridXarray[j + 3, 1]].cubiGo)) {
                                    destroyList.Add(cubiInfo[gridXarray[j + 3, 1]].cubiGo);
                                    counter += 1;
                                }
                                if (j + 4 < gridSquare && gridXarray[j + 3, 0] == gridXarray[j + 4, 0]) {
                                    if (!destroyList.Contains(cubiInfo[gridXarray[j + 4, 1]].cubiGo)) {
                                        destroyList.Add(cubiInfo[gridXarray[j + 4, 1]].cubiGo);
                                        counter += 1;
                                    }
                                    if (j + 5 < gridSquare && gridXarray[j + 4, 0] == gridXarray[j + 5, 0]) {
                                        if (!destroyList.Contains(cubiInfo[gridXarray[j + 5, 1]].cubiGo)) {
                                            destroyList.Add(cubiInfo[gridXarray[j + 5, 1]].cubiGo);
                                            counter += 1;
                                        }
                                        if (j + 6 < gridSquare && gridXarray[j + 5, 0] == gridXarray[j + 6, 0]) {
                                            if (!destroyList.Contains(cubiInfo[gridXarray[j + 6, 1]].cubiGo)) {
                                                destroyList.Add(cubiInfo[gridXarray[j + 6, 1]].cubiGo);
                                                counter += 1;
                                            }
                                            if (j + 7 < gridSquare && gridXarray[j + 6, 0] == gridXarray[j + 7, 0] && 
                                                !destroyList.Contains(cubiInfo[gridXarray[j + 7, 1]].cubiGo)) {
                                                destroyList.Add(cubiInfo[gridXarray[j + 7, 1]].cubiGo);
                                                counter += 1;
                                            }
                                        }
                                    }
                                }
                            }
                            // The meter of the run's color gains only the cubes this run added to
                            // destroyList.
                            meter_amount[color] += counter;
                        }
                    }
                    if (j + 2 < gridSquare) { //y
                        if (gridYarray[j, 0] == gridYarray[j + 1, 0] && gridYarray[j + 1, 0] == gridYarray[j + 2, 0]) {
                            int color = gridYarray[j, 0];
                            int counter = 0;
                       
                            if (!destroyList.Contains(cubiInfo[gridYarray[j, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridYarray[j, 1]].cubiGo);
                                counter += 1;
                            }
                            if (!destroyList.Contains(cubiInfo[gridYarray[j + 1, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridYarray[j + 1, 1]].cubiGo);
                                counter += 1;
                            }
                            if (!destroyList.Contains(cubiInfo[gridYarray[j + 2, 1]].cubiGo)) {
                                destroyList.Add(cubiInfo[gridYarray[j + 2, 1]].cubiGo);
                                counter += 1;
                            }

                            if (j + 3 < gridSquare && gridYarray[j + 2, 0] == gridYarray[j + 3, 0]) {
                                if (!destroyList.Contains(cubiInfo[gridYarray[j + 3, 1]].cubiGo)) {
                                    destroyList.Add(cubiInfo[gridYarray[j + 3, 1]].cubiGo);
                                    counter += 1;
                                }
                                if (j + 4 < gridSquare && gridYarray[j + 3, 0] == gridYarray[j + 4, 0]) {
                                    if (!destroyList.Contains(cubiInfo[gridYarray[j + 4, 1]].cubiGo)) {
                                        destroyList.Add(cubiInfo[gridYarray[j + 4, 1]].cubiGo);
                                        counter += 1;
                                    }
                                    if (j + 5 < gridSquare && gridYarray[j + 4, 0] == gridYarray[j + 5, 0]) {
                                        if (!destroyList.Contains(cubiInfo[gridYarray[j + 5, 1]].cubiGo)) {
                                            destroyList.Add(cubiInfo[gridYarray[j + 5, 1]].cubiGo);
                                            counter += 1;
                                        }
                                        if (j + 6 < gridSquare && gridYarray[j + 5, 0] == gridYarray[j + 6, 0]) {
                                            if (!destroyList.Contains(cubiInfo[gridYarray[j + 6, 1]].cubiGo)) {
                                                destroyList.Add(cubiInfo[gridYarray[j + 6, 1]].cubiGo);
                                                counter += 1;
                                            }
                                            if (j + 7 < gridSquare && gridYarray[j + 6, 0] == gridYarray[j + 7, 0] && 
                                                !destroyList.Contains(cubiInfo[gridYarray[j + 7, 1]].cubiGo)) {
                                                    destroyList.Add(cubiInfo[gridYarray[j + 7, 1]].cubiGo);
                                                    counter += 1;
                                            }
                                        }
                                    }
                                }
                            }
                            meter_amount[color] += counter;
                        }
                    }
                }
            } catch (System.IndexOutOfRangeException) {
                // A cell whose cubiLoaded is still -1, as falldownAnims leaves it after a refill,
                // makes the cubiInfo lookup throw; the scan is retried 0.25 s later and this pass
                // ends without starting destroyer or clearing isRotating, keeping any cubes
                // already collected.
                Invoke("checkGrid", 0.25f);
                return;
            }
        }
        // Below three collected cubes nothing is destroyed.
        if (destroyList.Count > 2) {
            StartCoroutine(destroyer());
        }
        // Only a completed scan reaches this; the early return and the retry path leave isRotating
        // set.
        isRotating = false;
    }
	
	public void turnGameOverGOsOFF(){
		for(int i = 0; i < gameOverGO.Length; i++){
			gameOverGO[i].SetActive(false);
		}
	}

	public IEnumerator destroyer(int explosionType = 0) {
		// Explodes every cube in destroyList one after another, then refills. explosionType 0 is a
		// normal match, 1 and 2 use the bomb and nuke effects. Interaction is blocked and
		// beingDestroyed stays set until the final falldownAnims callback clears it.
		_canInteract = false;
		beingDestroyed = true;
		float pitch = 0.2f;
		// A bomb or nuke pass resets the combo before the increment, so it always counts as combo
		// 1.
		if(explosionType > 0){
			_combo = 0;
		}
        _combo++;
        // Queued totals are destroyed cubes times (combo - 1) times the booster multiplier: 4
        // cubes at combo 3 with no doubler give 8.
        if (combo > 1) {
            int comboTotal = destroyList.Count * (combo - 1);
            if (cBoosterTimeActive) {
                RisingText.TimeQueue.Add((int)cBoosterTimeMultiplier * comboTotal);
            }
            if (cBoosterMovesActive) {
                RisingText.MovesQueue.Add((int)cBoosterTimeMultiplier * comboTotal);
            }
            if (cBoosterCubosActive) {
                RisingText.CubosQueue.Add((int)cBoosterCubosMultiplier * comboTotal);
            }
            if (cBoosterXPActive) {
                RisingText.XPQueue.Add((int)cBoosterXPMultiplier * comboTotal);
            }
        }
        if (combo > 1) {
            // The combo text grows with the combo, 1 + combo / 10 capped at 1.75: combo 3 gives
            // 1.3 and combo 8 or more gives 1.75.
            float upScale = 1 + (combo / 10f);
            upScale = Mathf.Clamp(upScale, 1, 1.75f);
            // Combos 2 to 5 have their own voice line, text, statistic and achievement; 6 and
            // above use the default branch.
            switch (combo) {
                case 1:
                    break;
                case 2:
                AudioSource _c = cAudio.Play("Speech", soundFx[2]); ///COMBO///
                _c.priority = 0;
                comboText.text = "Combo!";
                StatTracker.combos++;
                Achievements.IncrementComboCheevo("Combo", (int)StatTracker.combos);
                    break;
                    case 3:
                AudioSource _dc = cAudio.Play("Speech", soundFx[3]); ///DOUBLE COMBO///
                _dc.priority = 0;
                comboText.text = "Double combo!";
                StatTracker.doubleCombos++;
                Achievements.IncrementComboCheevo("Double_Combo", (int)StatTracker.doubleCombos);
                    break;
                    case 4:
                AudioSource _tc = cAudio.Play("Speech", soundFx[4]); ///TRIPLE COMBO///
                _tc.priority = 0;
                comboText.text = "Triple combo!";
                StatTracker.tripleCombos++;
                Achievements.IncrementComboCheevo("Triple_Combo", (int)StatTracker.tripleCombos);
                    break;
                    case 5:
                AudioSource _qc = cAudio.Play("Speech", soundFx[5]); ///QUAD COMBO///
                _qc.priority = 0;
                comboText.text = "Quad combo!";
                StatTracker.quadCombos++;
                Achievements.IncrementComboCheevo("Quad_Combo", (int)StatTracker.quadCombos);
                    break;
                default:
                AudioSource _mc = cAudio.Play("Speech", soundFx[6]); ///MONSTER COMBO///
                _mc.priority = 0;
                comboText.text = "Monster combo!";
                StatTracker.monsterCombos++;
                Achievements.IncrementComboCheevo("Monster_Combo", (int)StatTracker.monsterCombos);
                    break;
            }
            comboText.transform.localScale = new Vector3(upScale, upScale, upScale);
            comboText.transform.position = comboStartPos;
            // The text springs in from 5 units above its start and, 1.5 s later, slides 10 units
            // to the left.
            Hashtable ht = new Hashtable();
            ht.Add("y", comboText.transform.position.y + 5f);
            ht.Add("EaseType", "spring");
            ht.Add("time", 0.55f);
            iTween.MoveFrom(comboText.gameObject, ht);
            Hashtable ht2 = new Hashtable();
            ht2.Add("x", comboText.transform.position.x - 10);
            ht2.Add("EaseType", "spring");
            ht2.Add("delay", 1.5f);
            ht2.Add("time", 0.3f);
            iTween.MoveTo(comboText.gameObject, ht2);
        }

        for (int i = 0; i < destroyList.Count; i++) {
            // Each cube raises the pitch by 0.15 from 0.2, so the first cube plays at 0.35 and the
            // third at 0.65.
            pitch += 0.15f;
            // XP per cube is XPMultiplier times the stage number divided by 5, rounded up: stage 7
            // gives 2, or 4 with the doubler. Stage 11, the one startTutorial selects, gives
            // XPMultiplier alone.
            int XPAmount = (int)XPMultiplier * Mathf.CeilToInt(currentStage / 5f);
            if (currentStage == 11) {
                XPAmount = (int)XPMultiplier;
            }
            XP.xp += XPAmount;            
            //bonus gains
            if (combo > 1) {
                float yPos = destroyList[i].transform.position.y;
                float yOffset = 0.2f;

                if(cBoosterTimeActive) {

                    // Adds multiplier * (combo - 1) seconds per cube straight to the timer: with
                    // the doubler at combo 3 that is 4 seconds per cube, 12 for three cubes.
                    int bonusMultiplied = (int)cBoosterTimeMultiplier * (combo - 1);
                    SpriteFont _bonusSecs = Instantiate(comboFont[1], new Vector3(destroyList[i].transform.position.x, yPos, 0f), Quaternion.identity);
                    _bonusSecs.SetColorTint(new Color(0f, 0.618f, 0.779f, 1f));
                    _bonusSecs.SetText("+" + bonusMultiplied);
                    _bonusSecs.GetComponent<RisingText>().SetUp(BonusType.Time, (bonusMultiplied * destroyList.Count));
                    _time += bonusMultiplied;
                    yPos -= yOffset;
                }
                if(cBoosterMovesActive) {
                    int bonusmultiplied = (int)cBoosterMovesMultiplier * (combo - 1);
                    SpriteFont _bonusMoves = Instantiate(comboFont[1], new Vector3(destroyList[i].transform.position.x, yPos, 0f), Quaternion.identity);
                    _bonusMoves.SetColorTint(Color.red);
                    _bonusMoves.SetText("+" + bonusmultiplied);
                    _bonusMoves.GetComponent<RisingText>().SetUp(BonusType.Moves, (bonusmultiplied * destroyList.Count));
                    _moves += bonusmultiplied;
                    yPos -= yOffset;
                }
                if(cBoosterXPActive) {
                    int bonusMultiplied = ((combo - 1) * (int)cBoosterXPMultiplier);
                    SpriteFont _bonusXP = Instantiate(comboFont[1], new Vector3(destroyList[i].transform.position.x, yPos, 0f), Quaternion.identity);
                    _bonusXP.SetColorTint(Color.green);
                    _bonusXP.SetText("+" + bonusMultiplied);
                    _bonusXP.GetComponent<RisingText>().SetUp(BonusType.XP, (bonusMultiplied * destroyList.Count));
                    yPos -= yOffset;
                }
                // Cubos are given in the store per cube; the cached count is re-read from the
                // store when the balance is positive, and addCubos animates the counter up to it.
                if(cBoosterCubosActive) {
                    int bonusmultiplied = (int)cBoosterCubosMultiplier * (combo-1);
                    SpriteFont _bonusCubs = Instantiate(comboFont[1], new Vector3(destroyList[i].transform.position.x, yPos, 0f), Quaternion.identity);
                    _bonusCubs.SetColorTint(Color.yellow);
                    _bonusCubs.SetText("+" + bonusmultiplied);
                    _bonusCubs.GetComponent<RisingText>().SetUp(BonusType.Cubos, (bonusmultiplied * destroyList.Count));
                    CubosAmount += bonusmultiplied;
                    StoreInventory.GiveItem("CurrencyCubo", bonusmultiplied);
                    if (StoreInventory.GetItemBalance("CurrencyCubo") > 0) {
                        CubosAmount = StoreInventory.GetItemBalance("CurrencyCubo");
                    }
                    StartCoroutine(addCubos());
                    yPos -= yOffset;
                }
            }
            // A normal match scores 10 times the combo per cube, so three cubes at combo 2 give
            // 60, and waits 0.2 s between cubes.
            if (explosionType == 0) {
                Instantiate(explotion, destroyList[i].transform.position, Quaternion.identity);
                cAudio.PlayOneShot("pitch", soundFx[0], pitch);
                _score += 10 * combo;
                yield return new WaitForSeconds(0.2f);
			} else if (explosionType == 1) {
                // A bomb pass scores nothing here, vibrates the device and waits 0.4 s per cube.
                Instantiate(bombexplotion, destroyList[i].transform.position, Quaternion.identity);
                cAudio.PlayOneShot("pitch", soundFx[14], Random.Range(0.8f, 1f));
                Handheld.Vibrate();
                yield return new WaitForSeconds(0.4f);
            } else if (explosionType == 2) {
                // nukecounter carries across cubes and passes: the nuke effect plays at 0, sounds
                // at 9 and 24, and the 25th cube resets the counter and pauses 3 s; a nuke pass
                // with fewer than 25 cubes leaves the counter part-way.
                if (nukecounter == 0) {
                    Instantiate(nukeexplotion, destroyList[i].transform.position, Quaternion.identity);
                    cAudio.PlayOneShot("SFX", soundFx[16], 1f);
                    yield return new WaitForSeconds(0.3f);
                } else if (nukecounter == 9) {
                    cAudio.PlayOneShot("SFX", soundFx[16], 1f);
                    yield return new WaitForSeconds(0.3f);
                } else if (nukecounter == 24) {
                    cAudio.PlayOneShot("pitch", soundFx[14], 1f);
                }
                nukecounter++;
            }
			// The cube is parked before it is rescrambled; the checkGrid that scrambleOne
			// schedules finds beingDestroyed set and returns.
			destroyList[i].transform.position = new Vector3 (destroyList [i].transform.position.x, 9.725684f, 0f);
            if (nukecounter == 25) {
                nukecounter = 0;
                yield return new WaitForSeconds(3);
            }
			scrambleOne (destroyList [i]);
        }
        StatTracker.destroyedCubes += destroyList.Count;
        Achievements.IncrementCheevo ("Match_Maker", (int)StatTracker.destroyedCubes);

        // fallbackDown starts the refill; destroyer itself ends without waiting for the drop.
        fallbackDown();
        yield break;
    }
    ObscuredInt nukecounter = 0;

    /// <summary>
    /// Sets the stage number that every later stage lookup uses as currentStage - 1.
    /// </summary>
    public void SetCurrentStage(int stage) {
        _currentStage = stage;
    }

    public void SetMultipliers() {
        // Does nothing until the store is ready. Every multiplier is 2 with the doubler and 1
        // without, then times 3 with the tripler, so both together give 6. The tripler is looked
        // up in the store only while false, so once true it stays true here.
        if (!soomlaReady) {
            return;
        }
        cBoosterCubosMultiplier = (doublerActive ? 2 : 1);
        cBoosterMovesMultiplier = (doublerActive ? 2 : 1);
        cBoosterTimeMultiplier = (doublerActive ? 2 : 1);
        cBoosterXPMultiplier = (doublerActive ? 2 : 1);
        XPMultiplier = (doublerActive ? 2 : 1);
        cuboMultiplier = (doublerActive ? 2 : 1);

		if (!triplerActive) {
			triplerActive = Soomla.Store.StoreInventory.NonConsumableItemExists("Tripler");
		}

        if (triplerActive) {
            cBoosterCubosMultiplier *= 3;
            cBoosterMovesMultiplier *= 3;
            cBoosterTimeMultiplier *= 3;
            cBoosterXPMultiplier *= 3;
            XPMultiplier *= 3;
            cuboMultiplier *= 3;
        }
    }

    /// <summary>
    /// Reloads the cubo balance and sets the displayed counter to it, so addCubos has nothing left
    /// to count up.
    /// </summary>
    public void UpdateCuboAmount() {
        CubosAmount = Soomla.Store.StoreInventory.GetItemBalance("CurrencyCubo");
        tmpCubosAmount = CubosAmount;
    }

    /// <summary>
    /// Slides the cubo box in, waits 3 s, then counts tmpCubosAmount up to CubosAmount one cubo
    /// every 0.35 s with a sound. Each increment pushes the deadline 3 s further, so the box stays
    /// while more cubos arrive and leaves 3 idle seconds after the last one. An overlapping run
    /// that finishes after the flag was cleared skips the second slide-out.
    /// </summary>
    private IEnumerator addCubos() {
        cuboboxOnScreen = true;
        iTween.MoveTo(cuboAmount.transform.parent.gameObject, iTween.Hash("y", 2f, "time", 2));
        cAudio.PlayOneShot("pitch", soundFx[8], 1.5f);
        yield return new WaitForSeconds(3f);
        float timer = Time.unscaledTime + 3f;
        while (Time.unscaledTime < timer) {
            yield return null;
            while (tmpCubosAmount < CubosAmount) {
                cAudio.PlayOneShot("SFX", soundFx[13], 1f);
                tmpCubosAmount++;
                cuboAmount.SetText(tmpCubosAmount.ToString());
                yield return new WaitForSeconds(0.35f);
                timer = Time.unscaledTime + 3f;
            }
        }
        cuboAmount.SetText(CubosAmount.ToString());
        if (cuboboxOnScreen) {
            cuboboxOnScreen = false;
            cAudio.PlayOneShot("pitch", soundFx[8], 1.5f);
            iTween.MoveTo(cuboAmount.transform.parent.gameObject, iTween.Hash("y", 0, "time", 2));
        }
    }

    #region Timers for Doubler and Tripler
    /// <summary>
    /// An expired doubler restarts from now, a running one is extended: 10 minutes left plus 30
    /// gives 40. The new expiry is saved and the timer coroutine restarted so the display and
    /// multipliers catch up at once.
    /// </summary>
    public void AddDoublerTime(int minutes) {
        if (doublerDate.Ticks < System.DateTime.Now.Ticks) {
            doublerDate = System.DateTime.Now;
        }
        doublerDate = doublerDate.AddMinutes(minutes);
        ObscuredPrefs.SetString("DoublerDate", doublerDate.ToString());
        StopCoroutine(doublerTimerCoroutine);
        doublerTimerCoroutine = StartCoroutine(updateDoublerTimer());
    }

    /// <summary>
    /// If the store is not ready it also schedules itself to run again once soomlaReady is true,
    /// but still carries on now: SetMultipliers returns early and the icons follow the current
    /// flag. Icons 1 and 3 show sprite 2 with the tripler and sprite 3 without.
    /// </summary>
    private void InitTripler() {
        if (!soomlaReady) {
            this.ExecuteWhen(
                () => { InitTripler(); },
                () => { return soomlaReady; }
                );
        }
        SetMultipliers();
        if (triplerActive) {
            buffIconImages[1].sprite = buffIconsSprites[2];
            buffIconImages[3].sprite = buffIconsSprites[2];
        } else {
            buffIconImages[1].sprite = buffIconsSprites[3];
            buffIconImages[3].sprite = buffIconsSprites[3];
        }
    }

    /// <summary>
    /// Compares the saved expiry with now. Time left switches the doubler on (multipliers and icons
    /// 0 and 2) the first time it is seen; no time left switches it off and clears the label, but
    /// only if it was on.
    /// </summary>
    private IEnumerator updateDoublerTimer(bool runOnce = false) {
        System.TimeSpan timeLeft = doublerDate - System.DateTime.Now;
        if (timeLeft.Ticks > 0) {
            doublertimeUI.text = timeLeft.Seconds + "s";
            if (!doublerActive) {
                doublerActive = true;
                SetMultipliers();
                buffIconImages[0].sprite = buffIconsSprites[0];
                buffIconImages[2].sprite = buffIconsSprites[0];
            }
        } else if(doublerActive) {
            doublerActive = false;
            SetMultipliers();
            buffIconImages[0].sprite = buffIconsSprites[1];
            buffIconImages[2].sprite = buffIconsSprites[1];
            doublertimeUI.text = string.Empty;
        }
        // Picks the coarsest unit that is non-zero: 2d05h, 1h07m or 3m09s; under a minute the
        // label keeps the seconds form, such as 42s.
        if (timeLeft.Days > 0) {
            doublertimeUI.text = string.Format("{0}d{1}h", timeLeft.Days, timeLeft.Hours.ToString("D2"));
        } else if (timeLeft.Hours > 0) {
            doublertimeUI.text = string.Format("{0}h{1}m", timeLeft.Hours, timeLeft.Minutes.ToString("D2"));
        } else if (timeLeft.Minutes > 0) {
            doublertimeUI.text = string.Format("{0}m{1}s", timeLeft.Minutes, timeLeft.Seconds.ToString("D2"));
        }
        getReadyDoublerTimeText.text = doublertimeUI.text;
        if (runOnce) {
            yield break;
        }
        // Refreshes every 3600 s at two days or more, every 60 s when the Hours component is 2 or
        // more, otherwise every second, scaled by timeScale; Hours ignores whole days, so 1 day 1
        // hour left refreshes every second.
        int _wait = 1;
        if (timeLeft.Days >= 2) {
            _wait = 3600;
        }else if (timeLeft.Hours >= 2) {
            _wait = 60;
        }
        yield return new WaitForSeconds(_wait * Time.timeScale);
        // Restarts itself and stores the new handle so AddDoublerTime can always stop the latest
        // run.
        doublerTimerCoroutine = StartCoroutine(updateDoublerTimer());
    }
    #endregion

    /// <summary>
    /// Logs the failed stage, slides the first two game-over panels in from opposite sides, fades
    /// in the final-score text, springs in the third panel and, 10 s later, clears gameOverRunning
    /// so a later game over can run this again.
    /// </summary>
    private IEnumerator gameOverRoutine(){
        Analytics.Event("Stage Fail", new Dictionary<string, object>() {
            { "Stage Failed", currentStage + "." + substage },
            { "Time Remaining", time },
            { "Moves Remaining", moves },
            { "Cubo Booster Used", (bool)cBoosterCubosActive },
            { "Moves Booster Used", (bool)cBoosterMovesActive },
            { "Time Booster Used", (bool)cBoosterTimeActive },
            { "XP Booster Used", (bool)cBoosterXPActive },
            { "Doubler Used", (bool)doublerActive },
            { "Tripler Used", (bool)triplerActive }
        });
        //animation start before messages here!
        gameOverGO[0].SetActive(true);
        iTween.MoveFrom(gameOverGO[0], iTween.Hash("x", -20, "time", 1.5f, "easeType", "easeOutBounce"));
        yield return new WaitForSeconds(0.5f);
        cAudio.PlayOneShot("pitch", soundFx[14], 0.6f);
        yield return new WaitForSeconds(3f);
        gameOverGO[1].SetActive(true);
        iTween.MoveFrom(gameOverGO[1], iTween.Hash("x", 20, "time", 1.5f, "easeType", "easeOutBounce"));
        yield return new WaitForSeconds(0.5f);
        cAudio.PlayOneShot("pitch", soundFx[14], 0.6f);
        yield return new WaitForSeconds(3f);
        cAudio.PlayOneShot("SFX", soundFx[21]);
        gameOverGO[3].SetActive(true);
        Color _color = gameOverGO[3].renderer.material.color;
        _color.a = 0f;
        gameOverGO[3].renderer.material.color = _color;
        gameOverGO[3].GetComponent<TextMesh>().text = "Final Score: " + score;
        // Fades the score text from alpha 0 to 1 in 40 steps of 0.025, one every 0.2 s, about 8 s
        // in all.
        for (int i = 0; i < 40; i++) {
            _color.a += 0.025f;
            gameOverGO[3].renderer.material.color = _color;
            yield return new WaitForSeconds(0.2f);
        }
        ///
        yield return new WaitForSeconds(3f);
        gameOverGO[2].SetActive(true);
        iTween.MoveFrom(gameOverGO[2], iTween.Hash("y", 2, "time", 1.5f, "easeType", "spring"));
        cAudio.PlayOneShot("pitch", soundFx[12], 0.6f);
        yield return new WaitForSeconds(10f);
        gameOverRunning = false;
    }

    public IEnumerator keepPlaying() {
        // Continuing halves the score with integer division, so 35 becomes 17, and restores the
        // substage's starting time and moves.
        _score = score / 2;
        _time = _stagesList[(currentStage - 1)].startingTime - (10 * (substage - 1));
        timeMesh.text = "" + time;
        _moves = _stagesList[(currentStage - 1)].startingMoves - (10 * (substage - 1));
        movesMesh.text = "" + moves;
        // Positions are remembered before the panels slide out so they can be put back once
        // hidden.
        Vector3 gGO0 = gameOverGO[0].transform.position;
        Vector3 gGO1 = gameOverGO[1].transform.position;
        Vector3 gGO2 = gameOverGO[2].transform.position;
        //first animate things offscreen
        iTween.MoveTo(gameOverGO[0], iTween.Hash("x", -20, "time", 1.5f, "easeType", "easeOutBounce"));
        iTween.MoveTo(gameOverGO[1], iTween.Hash("x", 20, "time", 1.5f, "easeType", "easeOutBounce"));
        iTween.MoveTo(gameOverGO[2], iTween.Hash("y", 2, "time", 1.5f, "easeType", "spring"));
        cAudio.PlayOneShot("pitch", soundFx[8], 1.5f);
        Color _color = gameOverGO[3].renderer.material.color;
        _color.a = 1f;
        gameOverGO[3].renderer.material.color = _color;
        gameOverGO[3].SetActive(true);
        gameOverGO[3].GetComponent<TextMesh>().text = "Continue in 3";
        cAudio.PlayOneShot("pitch", soundFx[20]);
        // Three countdown steps of 3 s each, so play resumes about 9 s after the continue starts.
        yield return new WaitForSeconds(3f);
        gameOverGO[3].GetComponent<TextMesh>().text = "Continue in 2";
        cAudio.PlayOneShot("pitch", soundFx[20]);
        yield return new WaitForSeconds(3f);
        gameOverGO[3].GetComponent<TextMesh>().text = "Continue in 1";
        cAudio.PlayOneShot("pitch", soundFx[20]);
        yield return new WaitForSeconds(3f);
        gameOverGO[3].GetComponent<TextMesh>().text = "GO!";
        canPlay = true;
        _gameOver = false;
        gameInProgress = true;
        inventory.instance.MoveIn();
        //proceed
        for (int i = 0; i < 40; i++) {
            // Fades the text out over 40 steps of 0.05 s, about 2 s.
            _color.a -= 0.025f;
            gameOverGO[3].renderer.material.color = _color;
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(3f);
        gameOverGO[0].SetActive(false);
        gameOverGO[1].SetActive(false);
        gameOverGO[2].SetActive(false);
        gameOverGO[3].SetActive(false);
        //move back screens back to start
        gameOverGO[0].transform.position = gGO0;
        gameOverGO[1].transform.position = gGO1;
        gameOverGO[2].transform.position = gGO2;
    }

    #region GetReadyScreenMethods
    public IEnumerator startTutorial() {
        // Starts the tutorial without waiting for a play click: it stops a pending StageComplete,
        // paints a fixed color pattern, loads stage 11 and runs the same resets and fades as
        // newGame, then hands control to tutScrpt.
        StopCoroutine("StageComplete");
        Fader.Instance.StopAllFadings();

        beingDestroyed = true;
        playingTut = true;
        tutScrpt.resetCubis();
        //reset Colors here
        int _c = 0;
        // With beingDestroyed already set, the first 25 cubes get a repeating pattern where cube i
        // shows color i % 6, so cube 7 shows color 1.
        for (int i = 0; i < 25; i++) {
            cubeScript ourCubeScript = cubiInfo[i].cubiGo.GetComponent<cubeScript>();
            ourCubeScript.SetCubeColor(_c);
            _c = (_c + 1) % 6;
        }
        //rest of start
        SetCurrentStage(11);

        showingGetReadyScreen = true;
        getready_playButton.SetActive(true);
        getready_backButton.SetActive(true);
        //
        for (int i = 0; i < gameOverGO.Length; i++) {
            gameOverGO[i].SetActive(false);
        }
        roundComplete = false;
        //buttons and animations
        gameInProgress = true;
        _score = 0;
        _substage = 1;
        _gameOver = false;
        XP.Init();
        //moving info offscreen
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 6));
        //resetting score/timers/moves
        _moves = _stagesList[(currentStage - 1)].startingMoves;
        _time = _stagesList[(currentStage - 1)].startingTime;
        timeMesh.text = "" + time;
        movesMesh.text = "" + moves;
        for (int i = 0; i < 6; i++) {
            previous_meter_amount[i] = 0;
            meter_amount[i] = 0;
            meter_is_full[i] = false;
            meterBG[i].transform.localEulerAngles = Vector3.zero;
            ringparticles[i].gameObject.SetActive(false);
        }
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 6));
        // newlevel is true, so stage 11's textures, music and background load during the fade.
        StartCoroutine(_ChangeStageCoroutine(true));
        clickOnPlay = false;
        panicTimerLastBeeped = 0;

        /////FADE OUT/////
        screenWipe.SetActive(true);
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_DOWN);
        Fader.Instance.FadeIn(2f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.75f);
        yield return new WaitForSeconds(1f);

        //showing cube menu
        back2menuScrpt.ShowCube();
        //
        yield return new WaitForSeconds(3f);
        /////FADE IN COMPLETE/////
        //
        iTween.MoveTo(bonus.transform.parent.gameObject, iTween.Hash("y", 14, "time", 1.5f, "easeType", "easeOutBounce"));
        getready_playButton.SetActive(false);
        getready_backButton.SetActive(false);
        StopCoroutine("scrollGetReadyBg");
        getreadyBG.SetActive(false);
        //waiting before fading to black
        yield return new WaitForSeconds(0.5f);
        //fade to black
        Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_UP);
        Fader.Instance.FadeOut(2f);
        cAudio.PlayOneShot("SFX", soundFx[8], 0.5f);
        yield return new WaitForSeconds(2f);
        while (Fader.Instance.State != ScreenFaderComponents.Enumerators.FadeState.OutEnd) {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        Fader.Instance.StopAllFadings();
        screenWipe.SetActive(false);
        showingGetReadyScreen = false;
        yield return new WaitForSeconds(3f);
        cubeMenu.SetActive(false);
        inventory.instance.MoveIn();
        //
        roundComplete = true;
        // roundComplete stays true for the tutorial, so Update never starts StageComplete and
        // keeps canPlay off; moves go through tutorialSwipe instead. The drop is started here
        // because touchSwiping skips its automatic drop while playingTut is set.
        tutScrpt.StartTut();
        beingDestroyed = false;
        fallbackDown();
    }

    /// <summary>
    /// Walks the four booster buttons, casting each index to BoosterType, then refreshes the shown
    /// booster counts.
    /// </summary>
    public void ActivateBoosters() {
        for(int i = 0; i < 4; i++) {
            if(boosterSelector.boosterButtonActive[i]) {
                ActivateBooster((BoosterType)i);
            }
        }
        boosterSelector.UpdateBoosterAmounts();
    }

    /// <summary>
    /// Takes one store item only when a booster switches on, so repeated calls before
    /// DeactivateBoosters cost nothing more.
    /// </summary>
    public void ActivateBooster(BoosterType booster) {
        switch(booster) {
            case BoosterType.Cubos:
                if(!cBoosterCubosActive) {
                    cBoosterCubosActive = true;
                    StoreInventory.TakeItem("ComboCuboBonus", 1);
                }
                break;
            case BoosterType.Moves:
                if(!cBoosterMovesActive) {
                    cBoosterMovesActive = true;
                    StoreInventory.TakeItem("ComboMoveBonus", 1);
                }
                break;
            case BoosterType.Time:
                if (!cBoosterTimeActive) {
                    cBoosterTimeActive = true;
                    StoreInventory.TakeItem("ComboTimeBonus", 1);
                }
                break;
            case BoosterType.XP:
                if (!cBoosterXPActive) {
                    cBoosterXPActive = true;
                    StoreInventory.TakeItem("ComboXPBonus", 1);
                }
                break;
        }
    }

    /// <summary>
    /// Resets the selector and clears all four flags; consumed items are not returned.
    /// </summary>
    public void DeactivateBoosters() {
        boosterSelector.ResetBoosters();
        cBoosterCubosActive = false;
        cBoosterMovesActive = false;
        cBoosterTimeActive = false;
        cBoosterXPActive = false;
    }

    /// <summary>
    /// Scrolls the texture 0.015 UV per second from its current offset for as long as the
    /// background is active; callers start and stop it by name.
    /// </summary>
    private IEnumerator scrollGetReadyBg() {
        float offset = getreadyBG.renderer.material.GetTextureOffset("_MainTex").x;
        while (getreadyBG.activeSelf) {
            offset += 0.015f * Time.deltaTime;
            getreadyBG.renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
            yield return null;
        }
    }
    #endregion

    void touchSwiping() {
        // Runs the first drop of a round once play is enabled, except in the tutorial.
        if (!droppedDown && canPlay && !playingTut) {
            fallbackDown();
            droppedDown = true;
        }
        // Input counts only when no rotation is settling, interaction is allowed and play is
        // running.
        if (!isRotating && canInteract && canPlay) {
            //touch locating
            if (touchCube == false) {
                // A press casts a ray from the pointer: a collider tagged cubi becomes the
                // selected cube, any other collider clears the selection, and hitting nothing
                // leaves the previous selection unchanged.
                if (Input.GetMouseButton(0)) {
                    touchPos1 = Input.mousePosition;
                    RaycastHit hit;
                    Ray raycast = Camera.main.ScreenPointToRay(touchPos1);
                    if (Physics.Raycast(raycast, out hit)) {
                        if (hit.collider.gameObject.tag == "cubi") {
                            touchCube = true;
                            selectedCubi = hit.collider.gameObject;
                        } else {
                            selectedCubi = null;
                        }
                    }
                }
            }
            //touch swiping
            if (touchCube) {
                touchPos2 = Input.mousePosition;
            }
            // On release the direction follows the larger absolute movement, but only if the x and
            // y movements together exceed 5 pixels: 3 right and 2 up counts as a tap and rotates
            // nothing. Equal x and y movement picks the vertical direction, and any swipe resets
            // the combo so the next match starts at combo 1.
            if (!Input.GetMouseButton(0) && touchCube) {
                float xDirec = 0;
                float yDirec = 0;
                if (touchPos1.x > touchPos2.x) {
                    xDirec = touchPos1.x - touchPos2.x;
                }
                if (touchPos1.x < touchPos2.x) {
                    xDirec = touchPos2.x - touchPos1.x;
                }

                if (touchPos1.y > touchPos2.y) {
                    yDirec = touchPos1.y - touchPos2.y;
                }
                if (touchPos1.y < touchPos2.y) {
                    yDirec = touchPos2.y - touchPos1.y;
                }
                string direction = string.Empty;
                if (xDirec + yDirec > 5) {
                    if (xDirec > yDirec) {
                        if (touchPos1.x > touchPos2.x) {
                            direction = "left";
                            _combo = 0;
                        }
                        if (touchPos1.x < touchPos2.x) {
                            direction = "right";
                            _combo = 0;
                        }
                    } else {
                        if (touchPos1.y > touchPos2.y) {
                            direction = "down";
                            _combo = 0;
                        }
                        if (touchPos1.y < touchPos2.y) {
                            direction = "up";
                            _combo = 0;
                        }
                    }
                }
                if (touchCube) {
                    switch (direction) {
                        case "left":
                            isRotating = true;
                            rotateCube(cubeRotateLeft);
                            break;
                        case "right":
                            isRotating = true;
                            rotateCube(cubeRotateRight);
                            break;
                        case "down":
                            isRotating = true;
                            rotateCube(cubeRotateDown);
                            break;
                        case "up":
                            isRotating = true;
                            rotateCube(cubeRotateUp);
                            break;
                    }
                    touchCube = false;
                }
            }
        }
    }

    /// <summary>
    /// Tutorial rotations skip the play and interaction checks and cost no move; an unknown
    /// direction does nothing.
    /// </summary>
    public void tutorialSwipe(string direction, GameObject go) {
        selectedCubi = go;
        if (direction == "left") {
            rotateCube(cubeRotateLeft, false);
        }
        if (direction == "right") {
            rotateCube(cubeRotateRight, false);
        }
        if (direction == "up") {
            rotateCube(cubeRotateUp, false);
        }
        if (direction == "down") {
            rotateCube(cubeRotateDown, false);
        }
    }
    
    /// <summary>
    /// Turns all six faces on so the cube looks solid while it turns; fixPlaneRotation decides the
    /// visible faces afterwards. A rotation starts only if the cube has no iTween running, so a
    /// swipe during a turn neither starts another nor costs a move; useMove false leaves moves
    /// unchanged.
    /// </summary>
    void rotateCube(Hashtable ht, bool useMove = true) {
        if (selectedCubi != null) {
            int cubiNum;
            cubeScript script = selectedCubi.GetComponent<cubeScript>();
            cubiNum = script.cubiNumber;
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = true;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = true;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = true;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = true;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = true;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = true;

            if (iTween.Count(selectedCubi) < 1) {
                iTween.RotateAdd(selectedCubi, ht);
                cAudio.PlayOneShot("SFX", soundFx[1] ,1f);
                if (useMove) {
                    _moves--;
                }
            }
        }
    }

	/// <summary>
	/// Called by iTween when the rotation ends; rounds each Euler angle to the nearest quarter turn
	/// so leftover float error from the tween cannot defeat fixPlaneRotation's exact matches.
	/// Ranges are 45 to 135 for 90, 135 to 225 for 180, 225 to 315 for 270, and anything else for
	/// 360, the same rotation as 0: 89.6 gives 90, 358.7 gives 360. A value already bucketed never
	/// matches a later range.
	/// </summary>
	void snapping(){
        cubex = (int)Mathf.Round(selectedCubi.transform.eulerAngles.x);
        cubey = (int)Mathf.Round(selectedCubi.transform.eulerAngles.y);
        cubez = (int)Mathf.Round(selectedCubi.transform.eulerAngles.z);
        
        if ((cubex >= 45) && (cubex < 135)) {
            cubex = 90;
        }
        if ((cubex >= 135) && (cubex < 225)) {
            cubex = 180;
        }
        if ((cubex >= 225) && (cubex < 315)) {
            cubex = 270;
        }
        if ((cubex >= 315) || (cubex < 45)) {
            cubex = 360;
        }
        
        if ((cubey >= 45) && (cubey < 135)) {
            cubey = 90;
        }
        if ((cubey >= 135) && (cubey < 225)) {
            cubey = 180;
        }
        if ((cubey >= 225) && (cubey < 315)) {
            cubey = 270;
        }
        if ((cubey >= 315) || (cubey < 45)) {
            cubey = 360;
        }

        if ((cubez >= 45) && (cubez < 135)) {
            cubez = 90;
        }
        if ((cubez >= 135) && (cubez < 225)) {
            cubez = 180;
        }
        if ((cubez >= 225) && (cubez < 315)) {
            cubez = 270;
        }
        if ((cubez >= 315) || (cubez < 45)) {
            cubez = 360;
        }
        selectedCubi.transform.eulerAngles = new Vector3(cubex, cubey, cubez);

		fixPlaneRotation(selectedCubi);
	}

	/// <summary>
	/// Reads the cube's rounded world Euler angles and compares them with four exact triples per
	/// color; a match sets colorFacing and turns the other faces to fixed world rotations, while a
	/// triple matching none leaves colorFacing unchanged. It ends by scheduling checkGrid 0.25 s
	/// later, so every rotation or scramble leads to a scan.
	/// </summary>
	public void fixPlaneRotation(GameObject cubi){
		int cubiNum;
		cubeScript script = cubi.GetComponent<cubeScript>();
		cubiNum = script.cubiNumber;
		cubex = (int)Mathf.Round(cubi.transform.eulerAngles.x);
        cubey = (int)Mathf.Round(cubi.transform.eulerAngles.y);
        cubez = (int)Mathf.Round(cubi.transform.eulerAngles.z);
        //RIGHT
        if (cubex == 0 && cubey == 270 && cubez == 0) { //green1
            cubiInfo[cubiNum].colorFacing = 0;
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;


        }
        if (cubex == 270 && cubey == 270 && cubez == 0) { //green2
            cubiInfo[cubiNum].colorFacing = 0;
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 90 && cubez == 180) {//green3
            cubiInfo[cubiNum].colorFacing = 0;
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }
        if (cubex == 90 && cubey == 270 && cubez == 0) {//green4
            cubiInfo[cubiNum].colorFacing = 0;
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }

        // Each color section is followed by an unconditional enable of that section's face, so
        // faces hidden by an earlier section are switched back on by the later enables; only the
        // hides of the last section, orange, remain in effect.
        cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = true;
        //LEFT
        if (cubex == 0 && cubey == 90 && cubez == 0) {//blue1
            cubiInfo[cubiNum].colorFacing = 1;
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
        }
        if (cubex == 270 && cubey == 90 && cubez == 0) {//blue2
            cubiInfo[cubiNum].colorFacing = 1;
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
        }
        if ((cubex == 90 && cubey == 90) && cubez == 0) {//blue3
            cubiInfo[cubiNum].colorFacing = 1;
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 270 && cubez == 180) {//blue4
            cubiInfo[cubiNum].colorFacing = 1;
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
        }

        cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = true;
        //FRONT
        if (cubex == 0 && cubey == 180 && cubez == 180) {//red1
            cubiInfo[cubiNum].colorFacing = 2;
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 180 && cubez == 0) {//red2
            cubiInfo[cubiNum].colorFacing = 2;
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 180 && cubez == 90) {//red3
            cubiInfo[cubiNum].colorFacing = 2;
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 360);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 180 && cubez == 270) {//red4
            cubiInfo[cubiNum].colorFacing = 2;
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
        }

        cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = true;
        //UP
        if (cubex == 0 && cubey == 90 && cubez == 270) {//yellow1 
            cubiInfo[cubiNum].colorFacing = 3;
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 90 && cubey == 180 && cubez == 0) {//yellow2 
            cubiInfo[cubiNum].colorFacing = 3;
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 270 && cubez == 90) {//yellow3 
            cubiInfo[cubiNum].colorFacing = 3;
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 270 && cubey == 0 && cubez == 0) {//yellow4
            cubiInfo[cubiNum].colorFacing = 3;
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }

        cubiInfo[cubiNum].upPlane.transform.renderer.enabled = true;
        //DOWN
        if (cubex == 0 && cubey == 90 && cubez == 90) {//white1
            cubiInfo[cubiNum].colorFacing = 4;
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 90 && cubey == 0 && cubez == 0) {//white2
            cubiInfo[cubiNum].colorFacing = 4;
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 270 && cubey == 180 && cubez == 0) {//white3
            cubiInfo[cubiNum].colorFacing = 4;
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 270 && cubez == 270) {//white4
            cubiInfo[cubiNum].colorFacing = 4;
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].frontPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].backPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }

        cubiInfo[cubiNum].downPlane.transform.renderer.enabled = true;
        //BACK
        if (cubex == 0 && cubey == 0 && cubez == 0) {//orange1
            cubiInfo[cubiNum].colorFacing = 5;
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 0 && cubez == 90) {//orange2
            cubiInfo[cubiNum].colorFacing = 5;
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 0 && cubez == 180) {//orange3
            cubiInfo[cubiNum].colorFacing = 5;
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }
        if (cubex == 0 && cubey == 0 && cubez == 270) {//orange4
            cubiInfo[cubiNum].colorFacing = 5;
            cubiInfo[cubiNum].backPlane.transform.eulerAngles = new Vector3(0, 270, 90);
            cubiInfo[cubiNum].downPlane.transform.eulerAngles = new Vector3(0, 0, 90);
            cubiInfo[cubiNum].upPlane.transform.eulerAngles = new Vector3(0, 180, 90);
            cubiInfo[cubiNum].rightPlane.transform.eulerAngles = new Vector3(0, 270, 0);
            cubiInfo[cubiNum].leftPlane.transform.eulerAngles = new Vector3(0, 270, 180);
            cubiInfo[cubiNum].downPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].upPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = false;
            cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = false;
        }

        cubiInfo[cubiNum].backPlane.transform.renderer.enabled = true;
        // The 0.25 s delay runs the scan after this frame; while beingDestroyed is set, the scan
        // returns at once.
        this.ExecuteLater(() => { checkGrid(); }, 0.25f);
	}
	
    /// <summary>
    /// Gives every cube a random orientation.
    /// </summary>
    void randomScrambler() {
        foreach (GameObject cubi in cubiArray) {
            scrambleOne(cubi);
        }
    }

    void scrambleOne(GameObject cubi) {
		// Gives one cube a random orientation: 0 to 3 quarter turns on each axis, since
		// Random.Range with ints excludes the upper bound, applied locally and then read back in
		// world angles and bucketed to 0, 90, 180 or 270 before fixPlaneRotation. isRotating is
		// set so interaction stays off until a completed checkGrid clears it.
		if (comboCheat) {
			return;
		}
        int cubiNum;
        cubeScript script = cubi.GetComponent<cubeScript>();
        cubiNum = script.cubiNumber;
		isRotating = true;
		cubiInfo[cubiNum].backPlane.transform.renderer.enabled = true;
		cubiInfo[cubiNum].downPlane.transform.renderer.enabled = true;
		cubiInfo[cubiNum].upPlane.transform.renderer.enabled = true;
		cubiInfo[cubiNum].frontPlane.transform.renderer.enabled = true;
		cubiInfo[cubiNum].leftPlane.transform.renderer.enabled = true;
		cubiInfo[cubiNum].rightPlane.transform.renderer.enabled = true;
		int rndX = Random.Range(0,4);
		int rndY = Random.Range(0,4);
		int rndZ = Random.Range(0,4);
		cubi.transform.localEulerAngles = new Vector3(rndX * 90, rndY * 90, rndZ * 90);
		
        cubex = (int)Mathf.Round(cubi.transform.eulerAngles.x);
        cubey = (int)Mathf.Round(cubi.transform.eulerAngles.y);
        cubez = (int)Mathf.Round(cubi.transform.eulerAngles.z);
        if ((cubex >= 45) && (cubex < 135)) {
            cubex = 90;
        }
        if ((cubex >= 135) && (cubex < 225)) {
            cubex = 180;
        }
        if ((cubex >= 225) && (cubex < 315)) {
            cubex = 270;
        }
        if ((cubex >= 315) || (cubex < 45)) {
            cubex = 0;
        }


        if ((cubey >= 45) && (cubey < 135)) {
            cubey = 90;
        }
        if ((cubey >= 135) && (cubey < 225)) {
            cubey = 180;
        }
        if ((cubey >= 225) && (cubey < 315)) {
            cubey = 270;
        }
        if ((cubey >= 315) || (cubey < 45)) {
            cubey = 0;
        }


        if ((cubez >= 45) && (cubez < 135)) {
            cubez = 90;
        }
        if ((cubez >= 135) && (cubez < 225)) {
            cubez = 180;
        }
        if ((cubez >= 225) && (cubez < 315)) {
            cubez = 270;
        }
        if ((cubez >= 315) || (cubez < 45)) {
            cubez = 0;
        }
        cubi.transform.eulerAngles = new Vector3(cubex, cubey, cubez);

		fixPlaneRotation(cubi);
    }

    /***** METER SECTION *****/
    IEnumerator fireWorks() {
		// Plays six bursts, each after a random 0.1 to 0.3 s scaled by timeScale, then sets
		// fireworksDone, which Update waits for before starting StageComplete.
		cAudio.PlayOneShot("SFX", soundFx[10]);
        yield return new WaitForSeconds(0.5f * Time.timeScale);
        for (int i = 0; i <= 5; i++) {
            yield return new WaitForSeconds(Random.Range(0.1f * Time.timeScale, 0.3f * Time.timeScale));

            // Random.Range with ints excludes the upper bound, so the prefab index is 0 to 3 and
            // the x and y offsets are -1 or 0.
            Instantiate(fireworksparticle[Random.Range(0, 4)],
                new Vector3(
                    Camera.main.transform.position.x + Random.Range(-1, 1),
                    Camera.main.transform.position.y + Random.Range(-1, 1),
                    Camera.main.transform.position.z + 5),
                fireworksparticle[0].transform.rotation);
			cAudio.PlayOneShot("SFX", soundFx[22 + Random.Range(0, 3)]);
        }
		fireworksDone = true;
    }

    /*gravity pull down*/
    private void fallbackDown() {
        // Starts one refill chain per grid line v, from gridSquare - 1 down to 0: a ray cast
        // upward from one unit below grid[4, v] takes the first collider within 10 units, which is
        // tweened to grid[4, v] in 0.25 s, and falldownAnims continues down to grid[0, v]. The
        // fixed 4 and the chain's start at h 3 match five cells along the first index.
        // droppingDown covers only this loop, since the tweens finish later.
        if (droppingDown) {
            return;
        }
		droppingDown = true;
		_canInteract = false;
        for (int i = gridSquare - 1; i > -1; i--) {
            float raycastDistance = 10f;
            Hashtable ht;
			Vector3 raycastOrigin = new Vector3(grid[4, i].transform.position.x, grid[4, i].transform.position.y - 1.0f, grid[4, i].transform.position.z);
            RaycastHit hit;
            if (Physics.Raycast(raycastOrigin, Vector3.up, out hit, raycastDistance)) {
                Hashtable tmpHT = new Hashtable();
                tmpHT.Add("go", hit.collider.gameObject);
                tmpHT.Add("v", i);
                tmpHT.Add("h", 3);
                ht = new Hashtable();
                ht.Add("position", grid[4, i].transform.position);
                ht.Add("EaseType", "easeOutBounce");
                ht.Add("time", 0.25f);
                ht.Add("onComplete", "falldownAnims");
                ht.Add("oncompleteparams", tmpHT);
                ht.Add("onCompletetarget", gameObject);
                ht.Add("space", "world");
                iTween.MoveTo(hit.collider.gameObject, ht);
            }
        }
        droppingDown = false;
        // CheckInteractivity then waits for the destroy flag and rotations to clear before
        // allowing input again.
        StartCoroutine(CheckInteractivity());
    }

    /// <summary>
    /// Turns interaction back on once beingDestroyed, droppingDown and isRotating are all false on
    /// a frame and still false 0.5 s later; a second start while one runs returns at once, and it
    /// exits straight away if interaction is already allowed.
    /// </summary>
    private IEnumerator CheckInteractivity() {
        if (_checkingInteractivity) {
            yield break;
        }
        _checkingInteractivity = true;
        while (!canInteract) {
            yield return null;
            if (!beingDestroyed && !droppingDown && !isRotating) {
                yield return new WaitForSeconds(0.5f);
                if (!beingDestroyed && !droppingDown && !isRotating) {
                    _canInteract = true;
                }
            }
        }
        _checkingInteractivity = false;
    }

    IEnumerator falldownAnims(Hashtable tmpHt) {
				// iTween completion callback for one step of a refill chain: the table carries the
				// cube just placed (go), its line (v) and the next cell index (h). While h is 0 or
				// more, it casts upward from go and tweens the next cube it hits into grid[h, v]
				// with h - 1 for the following step, so each line takes five 0.25 s steps; if the
				// ray hits nothing, that chain stops.
				GameObject go = (GameObject)tmpHt["go"];
				int v = (int)tmpHt["v"];
				int h = (int)tmpHt["h"];
				// The step with v 0 and h -1 ends the chain fallbackDown started last and is taken
				// as the end of the refill: every cell's cubiLoaded is cleared, beingDestroyed and
				// destroyList are reset, and 0.5 s later checkGrid scans again, retrying while
				// cells still read -1, which is how cascades continue.
				if (v == 0 && h == -1) {
					for (int i = 0; i < cubiArray.Length; i++) {
						gridScriptArray[i].cubiLoaded = -1;
					}
					beingDestroyed = false;
                    destroyList.Clear();
					yield return new WaitForSeconds(0.5f);
					checkGrid();
				}
				if (h > -1) {
                    Vector3 raycastOrigin = go.transform.position;
					RaycastHit hit;
                    float raycastDistance = 10f;
					if (Physics.Raycast(raycastOrigin, Vector3.up, out hit, raycastDistance)) {
						Hashtable tmpHt2 = new Hashtable();
						tmpHt2.Add("go", hit.collider.gameObject);
						tmpHt2.Add("v", v);
						tmpHt2.Add("h", h - 1);
						Hashtable ht = new Hashtable();
						ht.Add("position", grid[h, v].transform.position);
						ht.Add("EaseType", "easeOutBounce");
						ht.Add("time", 0.25f);
						ht.Add("onComplete", "falldownAnims");
						ht.Add("oncompleteparams", tmpHt2);
						ht.Add("onCompletetarget", gameObject);
						ht.Add("space", "world");
						iTween.MoveTo(hit.collider.gameObject, ht);
					}
				}
				if(v == 3){
					yield return new WaitForSeconds(0.075f);
                    if (!playingTut || (playingTut && canPlay)) {
                        cAudio.PlayOneShot("SFX", soundFx[9], 0.75f);
                    }
				}
    }
}
