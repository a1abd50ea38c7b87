/*
 * Keeps the player's experience total, derives the level from it, and turns level-ups into
 * unlocked stages, the name-and-level label and achievement progress. Init loads the saved XP and
 * sets the level without the level-up effects. Each set of xp clamps the total to zero or more,
 * saves it, and raises the level only when the new total reaches a higher level. A lower total
 * therefore never lowers the level; only ResetXP or a fresh Init brings it down.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public static class XP {

    // Level rule: going from level L to level L + 1 takes 100 * L XP,
    // so level L is reached at 50 * L * (L - 1) XP (level 2: 100, level 3: 300, level 4: 600 ...).
    private static int XPForLevel(int level) {
        return 50 * level * (level - 1);
    }

    // Each level unlocks one more stage: stage 1 at level 1 ... stage 10 at level 10.
    private const int stageCount = 10;

    private static ObscuredFloat _xp = 0f;
    private static ObscuredInt _level = 1;
    private static Text levelText;

    public static float xp {
        get { return _xp; }
        set {
            _xp = Mathf.Max(0f, value);
            ObscuredPrefs.SetFloat("XP", _xp);
            int newLevel = LevelFor(_xp);
            // A jump over several levels, for example from 250 XP (level 2) to 700 XP (level 4),
            // runs LevelUp once, not once per level.
            if (newLevel > currentLevel) {
                _level = newLevel;
                LevelUp();
            }
        }
    }

    public static int currentLevel {
        get { return _level; }
    }

    public static int stagesUnlocked {
        get { return Mathf.Min(currentLevel, stageCount); }
    }

    /// <summary>
    /// Counts up from level 1 while the total reaches the next threshold: 350 XP passes 100 and 300
    /// but not 600, giving level 3.
    /// </summary>
    private static int LevelFor(float amount) {
        int level = 1;
        while (amount >= XPForLevel(level + 1)) {
            level++;
        }
        return level;
    }

    public static void Init() {
        _xp = ObscuredPrefs.GetFloat("XP", 0f);
        _level = LevelFor(_xp);
        UnlockStages();
        UpdatePlayerName();
    }

    private static void LevelUp() {
        Debug.Log("Level up! Reached level " + currentLevel);
        if (mainScript.instance != null) {
            for (int i = 0; i < mainScript.instance.levelupParticles.Length; i++) {
                mainScript.instance.levelupParticles[i].Play();
            }
        }
        UnlockStages();
        UpdatePlayerName();
        SyncAchievements();
    }

    private static void UnlockStages() {
        if (newGame.Instance == null) {
            return;
        }
        locked[] cubes = newGame.Instance.lockedScrpt;
        // At level 3, cubes 0 to 3 open. Cubes are only ever opened here, never closed.
        for (int i = 0; i < cubes.Length; i++) {
            // cube 0 is the tutorial, always open
            if (i <= stagesUnlocked) {
                cubes[i].unlocked = true;
            }
        }
    }

    public static void UpdatePlayerName() {
        // The label is looked up by name and cached; without it the method does nothing.
        if (levelText == null) {
            GameObject levelUI = GameObject.Find("level UI");
            if (levelUI == null) {
                return;
            }
            levelText = levelUI.GetComponent<Text>();
        }
        string playername = mainScript.instance != null ? mainScript.instance.playername : PlayerPrefs.GetString("Player Name");
        // With no name, or the placeholder "Enter Name", the label shows the level alone.
        if (string.IsNullOrEmpty(playername) || playername == "Enter Name") {
            levelText.text = "Level " + currentLevel;
        } else {
            levelText.text = playername + " - Level " + currentLevel;
        }
    }

    public static void SyncAchievements() {
        Achievements.IncrementCheevo("XP_Level", currentLevel);
        Achievements.IncrementCheevo("Locksmith", stagesUnlocked);
    }

    public static void ResetXP() {
        _xp = 0f;
        _level = 1;
        ObscuredPrefs.SetFloat("XP", 0f);
        if (newGame.Instance != null) {
            locked[] cubes = newGame.Instance.lockedScrpt;
            // Cubes 0 and 1, which level 1 opens anyway, are left as they are. Every later cube is
            // closed, and UnlockStages then reopens what level 1 allows.
            for (int i = 2; i < cubes.Length; i++) {
                cubes[i].unlocked = false;
            }
        }
        UnlockStages();
        UpdatePlayerName();
        Debug.Log("XP reset to level 1.");
    }
}
