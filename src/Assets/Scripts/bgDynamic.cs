/*
 * Toggles and saves the shared dynamicBGs flag on click, and updates its label and the splash
 * screen's background through dynamicOrstaticBG.
 */
using UnityEngine;

public class bgDynamic : MonoBehaviour
{
    private const string THEME_DYNAMICS = "themebgDynamics";
    public TextMesh themeTextMesh;
    public splashIntro splashScrpt;
    public static bool dynamicBGs = true;
    private string state = "On";

    private void Awake()
    {
        if (PlayerPrefs.HasKey(THEME_DYNAMICS))
        {
            // The flag is stored as bool.ToString text, which bool.Parse reads back.
            bgDynamic.dynamicBGs = bool.Parse(PlayerPrefs.GetString(THEME_DYNAMICS));
        }
        this.UpdateValues();
    }

    private void OnMouseDown()
    {
        bgDynamic.dynamicBGs = !bgDynamic.dynamicBGs;
        this.UpdateValues();
        PlayerPrefs.SetString(THEME_DYNAMICS, bgDynamic.dynamicBGs.ToString());
    }

    private void UpdateValues()
    {
        if (bgDynamic.dynamicBGs)
        {
            this.state = "Dynamic";
        }
        else
        {
            this.state = "Static";
        }
        this.flipBG();
        this.themeTextMesh.text = "background: " + this.state;
    }

    private void flipBG()
    {
        // Skipped when the splash screen has no dynamic background object.
        if (this.splashScrpt.dynamicBG)
        {
            this.splashScrpt.dynamicBG.GetComponent<dynamicOrstaticBG>().UpdateBG();
        }
    }
}
