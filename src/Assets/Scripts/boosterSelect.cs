/*
 * Manages four booster buttons, indexed 0 to 3 for the ComboXPBonus, ComboMoveBonus,
 * ComboTimeBonus and ComboCuboBonus store items. Store balance changes and mainScript readiness
 * trigger UpdateBoosterAmounts, which caches and displays the balances and switches off any
 * booster that has none left. Each frame, Update paints active buttons with a color that a looping
 * coroutine pulses between white and dark. Per-booster auto-enable flags are kept in PlayerPrefs
 * as 1 or -1, and a flag of 1 forces that booster on whenever the flags are applied.
 */
using System.Collections;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

public class boosterSelect : MonoBehaviour
{
    public static boosterSelect instance;
    private Color pulseColor;
    /// <summary>
    /// Cached store balances, in the same index order as the buttons; ActivateBooster reads them.
    /// </summary>
    private int[] boosterAmounts = new int[4];
    public Image[] myButtons;
    public Image[] myToggles;
    public Sprite[] toggleStateSprites;
    /// <summary>
    /// 1 means auto-enabled and -1 means not. The value must stay nonzero because toggling flips
    /// its sign.
    /// </summary>
    public int[] autoEnablers;
    public bool[] boosterButtonActive = new bool[4];
    public TextMesh[] boosterAmountsTextmesh;

    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled selector receives no
        // balance updates.
        StoreEvents.OnGoodBalanceChanged += this._SoomlaGoodBalanceChanged;
    }

    private void OnDisable()
    {
        StoreEvents.OnGoodBalanceChanged -= this._SoomlaGoodBalanceChanged;
    }

    private void Awake()
    {
        boosterSelect.instance = this;
    }

    private IEnumerator Start()
    {
        this._LoadAutoStates();
        StartCoroutine(this._PulseColorCoroutine());
        // Yielding a float waits one frame, so this polls every frame until the store is ready.
        while (!mainScript.instance.soomlaReady)
        {
            yield return 0.5f;
        }
        mainScript.instance.boosterSelector = this;
        this.UpdateBoosterAmounts();
        yield break;
    }

    private void Update()
    {
        for (int a = 0; a < this.myButtons.Length; a++)
        {
            if (this.boosterButtonActive[a])
            {
                this.myButtons[a].color = this.pulseColor;
            }
            else
            {
                this.myButtons[a].color = Color.white;
            }
        }
    }

    private void _SoomlaGoodBalanceChanged(VirtualGood good, int total, int delta)
    {
        this.UpdateBoosterAmounts();
    }

    public void UpdateBoosterAmounts()
    {
        this.boosterAmounts[0] = StoreInventory.GetItemBalance("ComboXPBonus");
        if (this.boosterAmounts[0] < 1)
        {
            this.boosterButtonActive[0] = false;
        }
        this.boosterAmounts[1] = StoreInventory.GetItemBalance("ComboMoveBonus");
        if (this.boosterAmounts[1] < 1)
        {
            this.boosterButtonActive[1] = false;
        }
        this.boosterAmounts[2] = StoreInventory.GetItemBalance("ComboTimeBonus");
        if (this.boosterAmounts[2] < 1)
        {
            this.boosterButtonActive[2] = false;
        }
        this.boosterAmounts[3] = StoreInventory.GetItemBalance("ComboCuboBonus");
        if (this.boosterAmounts[3] < 1)
        {
            this.boosterButtonActive[3] = false;
        }
        for (int a = 0; a < 4; a++)
        {
            this.boosterAmountsTextmesh[a].text = this.boosterAmounts[a].ToString();
        }
    }

    private IEnumerator _PulseColorCoroutine()
    {
        // Steps up by 0.05 every 0.2 seconds until it reaches 0.7 (about 14 steps, roughly 2.8
        // seconds), then steps back down, then starts a fresh copy of itself to loop.
        float pulsefloat = 0f;
        while (pulsefloat < 0.7f)
        {
            this.pulseColor = Color.Lerp(Color.white, Color.black, pulsefloat);
            yield return new WaitForSeconds(0.2f);
            pulsefloat += 0.05f;
        }
        while (pulsefloat > 0f)
        {
            this.pulseColor = Color.Lerp(Color.white, Color.black, pulsefloat);
            yield return new WaitForSeconds(0.2f);
            pulsefloat -= 0.05f;
        }
        this.StartCoroutine(this._PulseColorCoroutine());
        yield break;
    }

    public void ActivateBooster(int ident)
    {
        // Toggles only when the booster is in stock, except in the Windows editor. Auto-enabled
        // boosters are forced back on, so a click cannot turn them off.
        if (this.boosterAmounts[ident] > 0 || Application.platform == RuntimePlatform.WindowsEditor)
        {
            this.boosterButtonActive[ident] = !this.boosterButtonActive[ident];
            if (this.autoEnablers[ident] == 1)
            {
                this.boosterButtonActive[ident] = true;
            }
        }
    }

    public void ResetBoosters(float delay = 10f)
    {
        base.StartCoroutine(this._ResetBoosters(delay));
    }

    private IEnumerator _ResetBoosters(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Auto-enabled boosters keep their active state.
        for (int i = 0; i < this.myButtons.Length; i++)
        {
            if (this.autoEnablers[i] != 1)
            {
                this.boosterButtonActive[i] = false;
                this.myButtons[i].color = Color.white;
            }
        }
        yield break;
    }

    public void EnableAutomaticBoosters(bool disable = true)
    {
        for (int a = 0; a < 4; a++)
        {
            this._AutoEnableBooster(a, disable);
        }
    }

    private void _AutoEnableBooster(int ident, bool disable = true)
    {
        // With disable false, an auto-off booster is left unchanged. An auto-on booster always
        // gets the on sprite and goes through ActivateBooster.
        if (this.autoEnablers[ident] == -1 && disable)
        {
            this.myToggles[ident].sprite = this.toggleStateSprites[0];
        }
        else if (this.autoEnablers[ident] == 1)
        {
            this.myToggles[ident].sprite = this.toggleStateSprites[1];
            this.ActivateBooster(ident);
        }
    }

    public void ToggleAutoEnable(int ident)
    {
        // Flips between 1 and -1 and saves at once under the key autoBooster: plus the index.
        this.autoEnablers[ident] *= -1;
        PlayerPrefs.SetInt("autoBooster: " + ident, this.autoEnablers[ident]);
        this._AutoEnableBooster(ident, true);
    }

    private void _LoadAutoStates()
    {
        for (int a = 0; a < 4; a++)
        {
            this.autoEnablers[a] = PlayerPrefs.GetInt("autoBooster: " + a);
            if (this.autoEnablers[a] == 0)
            {
                // A missing key reads as 0, so the default is auto-off. At this point
                // boosterAmounts are still zero, so ActivateBooster only changes state in the
                // Windows editor.
                this.autoEnablers[a] = -1;
            }
            this._AutoEnableBooster(a, true);
        }
    }
}
