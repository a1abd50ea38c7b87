/*
 * Builds and refreshes a scrolling list of tiered achievements, where every three consecutive
 * entries in UltimateMobileSettings.Instance.Achievements form one row with three stars. Start
 * clones the achievementGO template once per row and caches each clone's child widgets in parallel
 * lists indexed by row. It then destroys the template and calls UpdateAchievements.
 * UpdateAchievements goes through the static Instance: until setup has finished it only restarts
 * Start, and afterwards it reads each tier's progress from UM_GameServiceManager and fills the
 * stars, text, icon and completed count. The _initializing and initialized flags keep the setup
 * coroutine from running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class achievement_UI : MonoBehaviour
{
    /// <summary>
    /// Counts finished tiers, not rows, which is why the summary compares it against the full entry
    /// count.
    /// </summary>
    private int completed;
    public Text ach_completed;
    private bool _initializing;
    public ScrollRect ourScrollRect;
    public GameObject achievementGO;
    public Sprite[] starSprites;
    /// <summary>
    /// Parallel lists: index a in each holds the widgets of row a, and row a shows entries a*3 to
    /// a*3+2.
    /// </summary>
    private List<Image> ach_icon = new List<Image>();
    private List<Text> ach_name = new List<Text>();
    private List<Text> ach_descr = new List<Text>();
    private List<Text> ach_progress = new List<Text>();
    private List<Image> ach_star1 = new List<Image>();
    private List<Image> ach_star2 = new List<Image>();
    private List<Image> ach_star3 = new List<Image>();
    private bool initialized;

    public static achievement_UI Instance { get; private set; }

    private void OnDisable()
    {
        // Clears the running flag so a later UpdateAchievements can start setup again if the
        // coroutine did not finish.
        this._initializing = false;
    }

    private IEnumerator Start()
    {
        if (this._initializing || this.initialized)
        {
            yield break;
        }
        // With no template to clone and no rows cached yet, setup cannot proceed.
        if (!this.achievementGO && this.ach_name.Count == 0)
        {
            yield break;
        }
        this._initializing = true;
        achievement_UI.Instance = this;
        // Outside the editor, this waits frame by frame until Achievements reports a connection
        // before it reads display names.
        if (!Application.isEditor)
        {
            while (!Achievements.connected)
            {
                yield return 0;
            }
        }
        this.completed = 0;
        // Starts at the rows already cached, so only missing rows are cloned; 9 entries give 3
        // rows.
        int n = this.ach_name.Count;
        while (n < UltimateMobileSettings.Instance.Achievements.Count / 3)
        {
            GameObject _entry = UnityEngine.Object.Instantiate(this.achievementGO, this.achievementGO.transform.position, this.achievementGO.transform.rotation);
            // Passing false keeps the clone's local layout under the same parent as the template.
            _entry.transform.SetParent(this.achievementGO.transform.parent, false);
            _entry.transform.rotation = this.achievementGO.transform.rotation;
            // Child names must match the template exactly: Find returns null for a missing child,
            // and calling GetComponent on that null throws.
            this.ach_star1.Add(_entry.transform.Find("star1").GetComponent<Image>());
            this.ach_star2.Add(_entry.transform.Find("star2").GetComponent<Image>());
            this.ach_star3.Add(_entry.transform.Find("star3").GetComponent<Image>());
            this.ach_icon.Add(_entry.transform.Find("icon").GetComponent<Image>());
            this.ach_name.Add(_entry.transform.Find("name").GetComponent<Text>());
            this.ach_descr.Add(_entry.transform.Find("description").GetComponent<Text>());
            this.ach_progress.Add(_entry.transform.Find("progress").GetComponent<Text>());
            this.ach_name[n].text = Achievements.GetDisplayName(UltimateMobileSettings.Instance.Achievements[n * 3].id);
            // A row shows its first tier's locked sprite until progress has been read.
            this.ach_icon[n].sprite = UltimateMobileSettings.Instance.Achievements[n * 3].LockedSprite;
            n++;
        }
        // The template is removed once cloned, so it never appears as an extra row.
        UnityEngine.Object.Destroy(this.achievementGO);
        yield return new WaitForSeconds(1f);
        // Scrolls to the top a second after the clones are made; 1 is the top for a vertical
        // normalized position.
        this.ourScrollRect.verticalNormalizedPosition = 1f;
        this.initialized = true;
        achievement_UI.UpdateAchievements();
    }

    public static void UpdateAchievements()
    {
        if (!Instance)
        {
            return;
        }
        Instance._UpdateAchievements();
    }

    private void _UpdateAchievements()
    {
        // Connects on every call, before the initialized check.
        SA_Singleton<UM_GameServiceManager>.Instance.Connect();
        if (!this.initialized)
        {
            if (!this._initializing)
            {
                StartCoroutine(this.Start());
            }
            return;
        }
        this.completed = 0;
        for (int a = 0; a < UltimateMobileSettings.Instance.Achievements.Count / 3; a++)
        {
            // achievementCount ends as the number of consecutive finished tiers: tier 2 is checked
            // only once tier 1 reaches 100, and tier 3 only once tier 2 does. Each finished tier
            // also switches its star to starSprites[1] and adds one to completed.
            int achievementCount = 0;
            if (SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(UltimateMobileSettings.Instance.Achievements[a * 3].id) >= 100f)
            {
                achievementCount = 1;
                this.ach_star1[a].sprite = this.starSprites[1];
                this.completed++;
                if (SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(UltimateMobileSettings.Instance.Achievements[a * 3 + 1].id) >= 100f)
                {
                    achievementCount = 2;
                    this.ach_star2[a].sprite = this.starSprites[1];
                    this.completed++;
                    if (SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(UltimateMobileSettings.Instance.Achievements[a * 3 + 2].id) >= 100f)
                    {
                        achievementCount = 3;
                        this.ach_star3[a].sprite = this.starSprites[1];
                        this.completed++;
                    }
                }
            }
            this.ach_name[a].text = Achievements.GetDisplayName(UltimateMobileSettings.Instance.Achievements[a * 3].id);
            // Shows the next unfinished tier. With a count of 1 the text comes from entry a*3+1,
            // and a progress of 42.5 prints as 42.5% through the 0.## format.
            if (achievementCount < 3)
            {
                this.ach_descr[a].text = UltimateMobileSettings.Instance.Achievements[a * 3 + achievementCount].Description;
                this.ach_progress[a].text = SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(UltimateMobileSettings.Instance.Achievements[a * 3 + achievementCount].id).ToString("0.##") + "%";
            }
            else
            {
                // When all three tiers are done, the row shows the last tier's description and a
                // green Complete label.
                this.ach_descr[a].text = UltimateMobileSettings.Instance.Achievements[a * 3 + 2].Description;
                this.ach_progress[a].text = "Complete";
                this.ach_progress[a].color = Color.green;
            }
            Sprite sprite;
            // The icon is the sprite of the highest finished tier (entry a*3+count-1), or the
            // first tier's locked sprite when no tier is finished.
            if (achievementCount > 0)
            {
                sprite = UltimateMobileSettings.Instance.Achievements[a * 3 + achievementCount - 1].Sprite;
            }
            else
            {
                sprite = UltimateMobileSettings.Instance.Achievements[a * 3].LockedSprite;
            }
            this.ach_icon[a].sprite = sprite;
        }
        // Example: with 9 entries and two tiers finished in row 0, the text reads 2/9.
        this.ach_completed.text = "Achievements completed " + this.completed + "/" + UltimateMobileSettings.Instance.Achievements.Count;
    }
}
