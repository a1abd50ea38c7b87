/*
 * Keeps lifetime gameplay counters in static ObscuredInt fields, loads them from ObscuredPrefs in
 * Start and writes them back on disable, pause and quit. SyncStats reconciles each counter with
 * its achievement's gold-tier progress, keeping the larger value and pushing local progress when
 * it is ahead. Because the counters are static, all callers share one set.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StatTracker : MonoBehaviour {
    public static StatTracker Instance;

    public static ObscuredInt destroyedCubes;
    public static ObscuredInt combos;
    public static ObscuredInt doubleCombos;
    public static ObscuredInt tripleCombos;
    public static ObscuredInt quadCombos;
    public static ObscuredInt monsterCombos;
    public static ObscuredInt bombsUsed;
    public static ObscuredInt nukesUsed;
    public static ObscuredInt timePlayed;
    public static ObscuredInt cubosSpent;
    public static ObscuredInt chestsOpened;
    public static ObscuredInt adsWatched;

    private bool _initialized = false;

    /// <summary>
    /// The first enabled instance becomes Instance; any later one destroys its own component and
    /// leaves its GameObject in place.
    /// </summary>
    void OnEnable() {
        if (Instance) {
            if (Instance != this) {
                Destroy(this);
            }
        } else {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start () {
        // Loading happens in Start, after OnEnable; until then the counters keep their old values,
        // and SyncStats loads first if _initialized is still false.
        DontDestroyOnLoad(this);
        LoadStats();
    }

    void OnDisable() {
        SaveStats();
    }

    /// <summary>
    /// Saves only when the app pauses, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if (paused) {
            SaveStats();
        }
    }

    void OnApplicationQuit() {
        SaveStats();
    }

    // Save the local stats to the prefs
    static void SaveStats() {
        // Static so ClearStats can call it; each counter converts to int and goes under its own
        // key, which LoadStats reads back.
        ObscuredPrefs.SetInt("DestroyedCubes", destroyedCubes);
        ObscuredPrefs.SetInt("Combos", combos);
        ObscuredPrefs.SetInt("DoubleCombos", doubleCombos);
        ObscuredPrefs.SetInt("TripleCombos", tripleCombos);
        ObscuredPrefs.SetInt("QuadCombos", quadCombos);
        ObscuredPrefs.SetInt("MonsterCombos", monsterCombos);
        ObscuredPrefs.SetInt("BombsUsed", bombsUsed);
        ObscuredPrefs.SetInt("NukesUsed", nukesUsed);
        ObscuredPrefs.SetInt("TimePlayed", timePlayed);
        ObscuredPrefs.SetInt("CubosSpent", cubosSpent);
        ObscuredPrefs.SetInt("ChestsOpened", chestsOpened);
        ObscuredPrefs.SetInt("AdsWatched", adsWatched);
    }

    void LoadStats() {
        // _initialized stops a second load from overwriting counters that have changed since the
        // first, e.g. when Start runs after SyncStats has already loaded.
        if (_initialized) { return; }
        destroyedCubes = ObscuredPrefs.GetInt("DestroyedCubes");
        combos = ObscuredPrefs.GetInt("Combos");
        doubleCombos = ObscuredPrefs.GetInt("DoubleCombos");
        tripleCombos = ObscuredPrefs.GetInt("TripleCombos");
        quadCombos = ObscuredPrefs.GetInt("QuadCombos");
        monsterCombos = ObscuredPrefs.GetInt("MonsterCombos");
        bombsUsed = ObscuredPrefs.GetInt("BombsUsed");
        nukesUsed = ObscuredPrefs.GetInt("NukesUsed");
        timePlayed = ObscuredPrefs.GetInt("TimePlayed");
        cubosSpent = ObscuredPrefs.GetInt("CubosSpent");
        chestsOpened = ObscuredPrefs.GetInt("ChestsOpened");
        adsWatched = ObscuredPrefs.GetInt("AdsWatched");
        _initialized = true;
    }

    public void SyncStats() {

        if (!_initialized) { LoadStats(); }

        // Merge each local stat with its achievement progress.
        destroyedCubes = MergeStat(destroyedCubes, "Match_Maker");
        combos = MergeStat(combos, "Combo");
        doubleCombos = MergeStat(doubleCombos, "Double_Combo");
        tripleCombos = MergeStat(tripleCombos, "Triple_Combo");
        quadCombos = MergeStat(quadCombos, "Quad_Combo");
        monsterCombos = MergeStat(monsterCombos, "Monster_Combo");
        bombsUsed = MergeStat(bombsUsed, "Bomber_Man");
        nukesUsed = MergeStat(nukesUsed, "Nuclear_Option");
        timePlayed = MergeStat(timePlayed, "Time_Played");
        cubosSpent = MergeStat(cubosSpent, "Cubos_Spent");
        chestsOpened = MergeStat(chestsOpened, "Chests_Opened");
        adsWatched = MergeStat(adsWatched, "Ads_Watched");
    }

    // Gets the current progress achievement progress between the passed in local stat and the achievements
    int MergeStat(int localStat, string cheevoName) {
        // Example: local 120 with gold progress 80 pushes 120 to the achievement and returns 120;
        // local 50 with progress 80 pushes nothing and returns 80, raising the local stat.
        int cheevoStat = SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgressInSteps(cheevoName + "_Gold");
        if (cheevoStat < localStat) {
            // The five combo achievements go through the combo increment call; all the others use
            // the generic one.
            if (cheevoName == "Combo" || cheevoName == "Double_Combo" || cheevoName == "Triple_Combo" || cheevoName == "Quad_Combo" || cheevoName == "Monster_Combo") {
                Achievements.IncrementComboCheevo(cheevoName, localStat);
            } else {
                Achievements.IncrementCheevo(cheevoName, localStat);
            }
        }
        return Mathf.Max(localStat, cheevoStat);
    }

    // Clear off stats
    public static void ClearStats() {
        // Zeros every counter and saves at once, so the cleared values persist even if the app
        // ends before the next save.
        destroyedCubes = 0;
        combos = 0;
        doubleCombos = 0;
        tripleCombos = 0;
        quadCombos = 0;
        monsterCombos = 0;
        bombsUsed = 0;
        nukesUsed = 0;
        timePlayed = 0;
        cubosSpent = 0;
        chestsOpened = 0;
        adsWatched = 0;
        SaveStats();
    }

}
