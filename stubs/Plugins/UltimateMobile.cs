// Stand-in for Ultimate Mobile with Google Play Games services (SA_Singleton, UM_GameServiceManager, UM_Achievement,
// UM_Player, UltimateMobileSettings, GooglePlayConnection, GooglePlayManager): a local player signs in one frame
// after first use; achievement steps are kept per id in PlayerPrefs, capped at the steps the settings give.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if ((UnityEngine.Object)instance == null)
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }
}

[Serializable]
public class UM_Achievement
{
    public string id;
    public string Description;
    public int Steps = 1;
    public Sprite Sprite;
    public Sprite LockedSprite;
}

public class UltimateMobileSettings : ScriptableObject
{
    public List<UM_Achievement> Achievements = new List<UM_Achievement>();
    static UltimateMobileSettings instance;

    public static UltimateMobileSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<UltimateMobileSettings>("UltimateMobileSettings");
                if (instance == null)
                {
                    Debug.LogError("UltimateMobileSettings: Resources/UltimateMobileSettings not found");
                    instance = ScriptableObject.CreateInstance<UltimateMobileSettings>();
                }
            }
            return instance;
        }
    }

    internal static UM_Achievement Find(string id)
    {
        foreach (UM_Achievement a in Instance.Achievements) if (a.id == id) return a;
        return null;
    }
}

public class UM_Player
{
    public string PlayerId, Name;
}

public class GooglePlayerTemplate
{
    public string playerId, name;
}

public static class GooglePlayConnection
{
    public static event Action ActionPlayerConnected;
    internal static void Connected() { foreach (Action a in Live.Of(ActionPlayerConnected)) a(); }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public GooglePlayerTemplate player
    {
        get
        {
            UM_Player p = UM_GameServiceManager.Instance.Player;
            return p == null ? null : new GooglePlayerTemplate { playerId = p.PlayerId, name = p.Name };
        }
    }
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    bool connecting = true;
    UM_Player player;

    public bool IsConnected { get { return player != null; } }
    public UM_Player Player { get { return player; } }

    public void Connect()
    {
        if (player == null) connecting = true;
    }

    void Update()
    {
        if (!connecting || player != null) return;
        connecting = false;
        string name = Environment.UserName;
        player = new UM_Player { PlayerId = "local-" + SystemInfo.deviceUniqueIdentifier, Name = string.IsNullOrEmpty(name) ? "Player" : name };
        Debug.Log("Game service: signed in as " + player.Name + " (" + player.PlayerId + ")");
        foreach (Action a in Live.Of(OnPlayerConnected)) a();
        GooglePlayConnection.Connected();
    }

    static string Key(string id) { return "um.achievement." + id; }

    public int GetAchievementProgressInSteps(string id) { return PlayerPrefs.GetInt(Key(id), 0); }
    public int GetAchievementProgressInSteps(UM_Achievement achievement) { return GetAchievementProgressInSteps(achievement.id); }

    public float GetAchievementProgress(string id)
    {
        UM_Achievement a = UltimateMobileSettings.Find(id);
        return a == null ? 0f : GetAchievementProgressInSteps(id) * 100f / Math.Max(1, a.Steps);
    }

    public void IncrementAchievementByCurrentSteps(string id, int steps)
    {
        SetSteps(id, steps);
    }

    public void UnlockAchievement(string id)
    {
        UM_Achievement a = UltimateMobileSettings.Find(id);
        SetSteps(id, a == null ? 0 : a.Steps);
    }

    void SetSteps(string id, int steps)
    {
        if (!IsConnected) { Debug.LogWarning("Game service: not signed in, achievement " + id + " not updated"); return; }
        UM_Achievement a = UltimateMobileSettings.Find(id);
        if (a == null) { Debug.LogWarning("Game service: no achievement " + id); return; }
        int old = GetAchievementProgressInSteps(id);
        int now = Math.Min(a.Steps, Math.Max(old, steps));
        if (now == old) return;
        PlayerPrefs.SetInt(Key(id), now);
        if (now == a.Steps) Debug.Log("Game service: achievement unlocked: " + id);
    }

    public void ResetAchievements()
    {
        foreach (UM_Achievement a in UltimateMobileSettings.Instance.Achievements) PlayerPrefs.DeleteKey(Key(a.id));
        Debug.Log("Game service: achievements reset");
    }

    public void ShowAchievementsUI()
    {
        var b = new StringBuilder("Achievements:");
        foreach (UM_Achievement a in UltimateMobileSettings.Instance.Achievements)
            b.Append('\n').Append(a.id).Append(": ").Append(GetAchievementProgressInSteps(a.id)).Append('/').Append(a.Steps)
             .Append(" (").Append(GetAchievementProgress(a.id).ToString("0.##")).Append("%) ").Append(a.Description);
        Debug.Log(b.ToString());
    }
}
