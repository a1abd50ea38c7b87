/*
 * Debug console commands for inspecting and resetting player stats, XP and achievement progress,
 * plus gameplay cheats. The static constructor registers every CommandHandler method of this type
 * with the command system, and the empty Init exists so that calling it forces that constructor to
 * run. ShowStatProgress takes a stat name, with StatAutocomplete supplying the console's
 * suggestions. The other commands take no arguments and hand their work to StatTracker, XP, the
 * game service manager, PlayerPrefs, mainScript or the Soomla store.
 */
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using Soomla.Store;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// ReSharper disable once CheckNamespace
internal class ConsoleCommands
{
    #region Definitions & Constructor
    // ReSharper disable once UnusedMember.Local
    static ConsoleCommands()
    {
        // Registration happens once, the first time the type is touched.
        CommandHandlerSystem.CommandHandlers.RegisterCommandHandlers(typeof(ConsoleCommands));
    }

    /// <summary>
    /// Calling any static member runs the static constructor first, so this no-op is enough to
    /// register the commands.
    /// </summary>
    public static void Init() { }
    #endregion Definitions & Constructor

    #region Autocompleters
    /// <summary>
    /// Each entry must match a case label in ShowStatProgress exactly, because string switch
    /// matching is case-sensitive; all fourteen entries match.
    /// </summary>
    public static IEnumerable<string> StatAutocomplete()
    {
        yield return "Ads Watched";
        yield return "Bombs Used";
        yield return "Chests Opened";
        yield return "Combos";
        yield return "Cubos Spent";
        yield return "Destroyed Cubes";
        yield return "Double Combos";
        yield return "Monster Combos";
        yield return "Triple Combos";
        yield return "Nukes Used";
        yield return "Time Played";
        yield return "Quad Combos";
        yield return "XP Level";
        yield return "Stages Unlocked";
    }
    #endregion Autocompleters

    #region Stat & Achievement Commands
    [CommandHandler(Description = "Displays the current value for the given stat.")]
    // ReSharper disable once UnusedMember.Local
    private static void ShowStatProgress([Autocomplete(typeof(ConsoleCommands), "StatAutocomplete")]string stat)
    {
        // -1 is the not-found marker, so any negative result, whether matched or not, takes the
        // warning branch.
        int result = -1;

        switch (stat)
        {
            case "Destroyed Cubes":
                result = (int)StatTracker.destroyedCubes;
                break;
            case "Combos":
                result = (int)StatTracker.combos;
                break;
            case "Double Combos":
                result = (int)StatTracker.doubleCombos;
                break;
            case "Triple Combos":
                result = (int)StatTracker.tripleCombos;
                break;
            case "Quad Combos":
                result = (int)StatTracker.quadCombos;
                break;
            case "Monster Combos":
                result = (int)StatTracker.monsterCombos;
                break;
            case "Bombs Used":
                result = (int)StatTracker.bombsUsed;
                break;
            case "Nukes Used":
                result = (int)StatTracker.nukesUsed;
                break;
            case "Time Played":
                result = (int)StatTracker.timePlayed;
                break;
            case "Cubos Spent":
                result = (int)StatTracker.cubosSpent;
                break;
            case "Chests Opened":
                result = (int)StatTracker.chestsOpened;
                break;
            case "Ads Watched":
                result = (int)StatTracker.adsWatched;
                break;
            case "XP Level":
                result = XP.currentLevel;
                break;
            case "Stages Unlocked":
                result = XP.stagesUnlocked;
                break;
        }

        // An unknown name is logged as a warning instead of failing the command.
        if (result < 0)
        {
            Debug.LogWarning("No such stat exists: " + stat);
        }
        else
        {
            Debug.Log("Locally stored value for " + stat + ": " + result + ".");
        }
    }

    [CommandHandler(Description = "Prints out the current stats stored locally on the device.")]
    // ReSharper disable once UnusedMember.Local
    private static void ShowAllStatProgress()
    {
        // All values go into one log entry so they appear together, and unlike ShowStatProgress
        // they are printed with ToString and no int cast.
        var builder = new StringBuilder().AppendLine("Tap here to view full stat progress stored locally:");
        builder.Append("Destroyed Cubes: ").AppendLine(StatTracker.destroyedCubes.ToString());
        builder.Append("Combos: ").AppendLine(StatTracker.combos.ToString());
        builder.Append("Double Combos: ").AppendLine(StatTracker.doubleCombos.ToString());
        builder.Append("Triple Combos: ").AppendLine(StatTracker.tripleCombos.ToString());
        builder.Append("Quad Combos: ").AppendLine(StatTracker.quadCombos.ToString());
        builder.Append("Monster Combos: ").AppendLine(StatTracker.monsterCombos.ToString());
        builder.Append("Bombs Used: ").AppendLine(StatTracker.bombsUsed.ToString());
        builder.Append("Nukes Used: ").AppendLine(StatTracker.nukesUsed.ToString());
        builder.Append("Time Played: ").AppendLine(StatTracker.timePlayed.ToString());
        builder.Append("Cubos Spent: ").AppendLine(StatTracker.cubosSpent.ToString());
        builder.Append("Chests Opened: ").AppendLine(StatTracker.chestsOpened.ToString());
        builder.Append("Ads Watched: ").AppendLine(StatTracker.adsWatched.ToString());
        builder.Append("XP Level: ").AppendLine(XP.currentLevel.ToString());
        builder.Append("Stages Unlocked: ").AppendLine(XP.stagesUnlocked.ToString());

        Debug.Log(builder.ToString());
    }

    [CommandHandler(Description = "Prints out the current progress of all achievements from Google Play.")]
    // ReSharper disable once UnusedMember.Local
    private static void ShowAllAchievementProgress()
    {
        // Progress comes from the game service, so the command stops with a warning while
        // disconnected.
        if (!Achievements.connected)
        {
            Debug.LogWarning("Not connected to Google Play. Can't check achievement progress.");
            return;
        }

        var builder = new StringBuilder().AppendLine("Tap here to view full stat progress on Google Play:");

        // The achievements to list come from the plugin's settings asset, and the service is asked
        // for each one's progress in steps.
        List<UM_Achievement> achievements = UltimateMobileSettings.Instance.Achievements;
        // ReSharper disable once ForCanBeConvertedToForeach
        for (int i = 0; i < achievements.Count; i++)
        {
            // Each achievement ID, one per tier, gets its own line.
            builder.AppendLine(achievements[i].id + ": " + UM_GameServiceManager.Instance.GetAchievementProgressInSteps(achievements[i]));
        }

        builder.AppendLine();
        builder.AppendLine("For further details, try out the ShowAchievements command.");

        Debug.Log(builder.ToString());
    }

    [CommandHandler(Description = "Opens the default Google Play Games achievements window.")]
    // ReSharper disable once UnusedMember.Local
    private static void ShowAchievements()
    {
        // No connection check is made here, unlike ShowAllAchievementProgress.
        UM_GameServiceManager.Instance.ShowAchievementsUI();
    }

    [CommandHandler(Description = "Clears all stats, XP, PlayerPrefs, and remote achievement progress.")]
    // ReSharper disable once UnusedMember.Local
    private static void ClearAllData()
    {
        // Order matters: PlayerPrefs is wiped after the stat and XP resets, so anything they write
        // there is removed too, including the Player Name key that Achievements stores.
        ClearStats();
        ClearXP();
        PlayerPrefs.DeleteAll();
        // The remote reset runs last and also refreshes the achievement UI.
        ResetAchievements();
    }

    [CommandHandler(Description = "Clears all stats (mostly used for achievement progress).")]
    // ReSharper disable once UnusedMember.Local
    private static void ClearStats()
    {
        StatTracker.ClearStats();
    }

    [CommandHandler(Description = "Resets your XP level back to 1.")]
    // ReSharper disable once UnusedMember.Local
    private static void ClearXP()
    {
        XP.ResetXP();
    }

    [CommandHandler(Description = "Resets all achievement progress on Google Play, but doesn't clear locally stored stats.")]
    // ReSharper disable once UnusedMember.Local
    private static void ResetAchievements()
    {
        Debug.Log("Resetting all achievement data.");
        // Remote progress is reset first, and then the achievement UI is refreshed so it shows the
        // cleared state.
        UM_GameServiceManager.Instance.ResetAchievements();
        achievement_UI.UpdateAchievements();
    }

    [CommandHandler(Description = "Lowers Moves to 5 so you can lose faster.")]
    // ReSharper disable once UnusedMember.Local
    private static void LowMoves()
    {
        // The cheat commands here only forward to mainScript, which applies their effects.
        mainScript.instance.CheatLowMoves();
    }

    [CommandHandler(Description = "Lowers Time to 10 seconds so you can lose faster.")]
    // ReSharper disable once UnusedMember.Local
    private static void LowTimer()
    {
        mainScript.instance.CheatLowTimer();
    }

    [CommandHandler(Description = "Makes the doubler expire, like right now!\nCannot be undone!")]
    // ReSharper disable once UnusedMember.Local
    private static void DisableDoubler()
    {
        mainScript.instance.CheatDisableDoubler();
    }

    [CommandHandler(Description = "Takes away Tripler from Soomla inventory")]
    // ReSharper disable once UnusedMember.Local
    private static void TakeTripler()
    {
        // This removes one Tripler unit, then recomputes the multipliers so the game reflects the
        // new inventory.
        StoreInventory.TakeItem("Tripler", 1);
        mainScript.instance.SetMultipliers();
    }
    #endregion Stat & Achievement Commands
}
