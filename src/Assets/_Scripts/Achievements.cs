/*
 * Keeps one persistent Achievements object that waits for the game service to connect, then syncs
 * stats and achievement progress and fills in a missing player name from the service account.
 * While a game is in progress, Update counts real minutes played and reports the total as the
 * Time_Played achievement. The static Increment methods send an analytics event and push the given
 * running total to the Bronze, Silver and Gold tiers of an achievement, but they do nothing while
 * disconnected. GetDisplayName maps any tier ID to the display name its three tiers share.
 */
using Soomla.Store;
using UnityEngine;

public class Achievements : MonoBehaviour
{
    public static Achievements Instance;
    private float stopWatch = 0;

    public static bool connected
    {
        get
        {
            return UM_GameServiceManager.Instance.IsConnected;
        }
    }

    #region MonoBehaviour
    void Start()
    {
        // The object survives scene loads, so the connection handler and the minute counter keep
        // running; Instance points at whichever object started last.
        DontDestroyOnLoad(this);
        Instance = this;

        if (connected)
        {
            OnPlayerConnected();
        }
        else
        {
            // The handler removes itself when it is called, so it runs once per subscription.
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        }
    }

    void Update()
    {
        if(mainScript.instance.gameInProgress)
        {
            // Unscaled time ignores Time.timeScale, so slow motion or a zero time scale does not
            // stop the count.
            stopWatch += Time.unscaledDeltaTime;
            if(stopWatch > 60f)
            {
                // timePlayed counts whole minutes, and its new total is the value that
                // IncrementCheevo receives.
                StatTracker.timePlayed++;
                IncrementCheevo("Time_Played", (int)StatTracker.timePlayed);
                // Subtracting instead of resetting keeps the overshoot: 60.3 seconds leaves 0.3
                // seconds toward the next minute.
                stopWatch -= 60f;
            }
        }
    }
    #endregion

    void OnPlayerConnected()
    {
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        SyncAchievements();

        // A name that is already set is kept; only an empty or null one is replaced.
        if (string.IsNullOrEmpty(mainScript.instance.playername))
        {
            string playerName = UM_GameServiceManager.Instance.Player.Name;
            // Only the text before the first space is kept, and a name with no space is used
            // whole.
            playerName = playerName.Split(' ')[0];
            mainScript.instance.playername = playerName;
            PlayerPrefs.SetString("Player Name", playerName);
        }
    }

    public static void IncrementComboCheevo(string comboType, int currentAmount)
    {
        // While disconnected, neither the analytics event nor any achievement update is sent, and
        // nothing is kept for later.
        if (!connected)
        {
            return;
        }

        Debug.Log("Setting " + comboType + " to " + currentAmount + " steps.");
        
        Analytics.SimpleEvent(comboType, currentAmount);

        // Bronze is unlocked outright on the first report, while Silver and Gold receive the
        // running total as their step count.
        UM_GameServiceManager.Instance.UnlockAchievement(comboType + "_Bronze");

        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(comboType + "_Silver", currentAmount);

        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(comboType + "_Gold", currentAmount);
    }

    public static void IncrementCheevo(string name, int currentAmount)
    {
        if (!connected)
        {
            return;
        }

        Debug.Log("Setting " + name + " to " + currentAmount + " steps.");
        
        Analytics.SimpleEvent(name, currentAmount);

        // Unlike the combo method, all three tiers here are step-based, and callers pass the
        // running total, as Update does with timePlayed.
        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(name + "_Bronze", currentAmount);

        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(name + "_Silver", currentAmount);

        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(name + "_Gold", currentAmount);
    }

    void SyncAchievements()
    {
        Debug.Log("Synchronizing achievements");

        StatTracker.Instance.SyncStats();

        XP.SyncAchievements();

        Debug.Log("Achievements synchronization finished.");
    }

    public static string GetDisplayName(string cheevoID)
    {
        // The Bronze, Silver and Gold IDs of one achievement share a display name, and any ID not
        // listed returns string.Empty.
        switch (cheevoID)
        {
            case "Combo_Bronze":
            case "Combo_Silver":
            case "Combo_Gold":
                return "Combo Master";

            case "Double_Combo_Bronze":
            case "Double_Combo_Silver":
            case "Double_Combo_Gold":
                return "Double Combo Master";

            case "Triple_Combo_Bronze":
            case "Triple_Combo_Silver":
            case "Triple_Combo_Gold":
                return "Triple Combo Master";

            case "Quad_Combo_Bronze":
            case "Quad_Combo_Silver":
            case "Quad_Combo_Gold":
                return "Quad Combo Master";

            case "Monster_Combo_Bronze":
            case "Monster_Combo_Silver":
            case "Monster_Combo_Gold":
                return "Combo Monster";

            case "Match_Maker_Bronze":
            case "Match_Maker_Silver":
            case "Match_Maker_Gold":
                return "Match Maker";

            case "XP_Level_Bronze":
            case "XP_Level_Silver":
            case "XP_Level_Gold":
                return "Experienced";

            case "Bomber_Man_Bronze":
            case "Bomber_Man_Silver":
            case "Bomber_Man_Gold":
                return "Bomber Man";

            case "Nuclear_Option_Bronze":
            case "Nuclear_Option_Silver":
            case "Nuclear_Option_Gold":
                return "Nuclear Option";

            case "Locksmith_Bronze":
            case "Locksmith_Silver":
            case "Locksmith_Gold":
                return "Locksmith";

            case "Time_Played_Bronze":
            case "Time_Played_Silver":
            case "Time_Played_Gold":
                return "Time Well Spent";

            case "Cubos_Spent_Bronze":
            case "Cubos_Spent_Silver":
            case "Cubos_Spent_Gold":
                return "Big Spender";

            case "Chests_Opened_Bronze":
            case "Chests_Opened_Silver":
            case "Chests_Opened_Gold":
                return "Lots of Loot";

            case "Ads_Watched_Bronze":
            case "Ads_Watched_Silver":
            case "Ads_Watched_Gold":
                return "Binge Watcher";

            default:
                return string.Empty;
        }
    }
}
