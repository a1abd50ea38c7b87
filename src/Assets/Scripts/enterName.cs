/*
 * Lets the player set a name, loaded from and saved to the Player Name PlayerPrefs key. Clicking
 * opens a touch keyboard and clears the name. On non-Android platforms, OnGUI also appends typed
 * characters. Update notices any change to playername and pushes it to the label, to mainScript
 * and to XP.UpdatePlayerName.
 */
using UnityEngine;

public class enterName : MonoBehaviour
{
    private TouchScreenKeyboard keyboard;
    public string playername;
    private string _name;
    public TextMesh nameText;
    private bool inputName;
    private float inputTimer;
    public mainScript mainscrpt;

    private void Start()
    {
        if (PlayerPrefs.HasKey("Player Name"))
        {
            this.playername = PlayerPrefs.GetString("Player Name");
            this.mainscrpt.playername = this.playername;
        }
        else
        {
            this.mainscrpt.playername = string.Empty;
        }
    }

    private void OnEnable()
    {
        // Falls back to mainScript's name when this one is empty or still the prompt text.
        if (string.IsNullOrEmpty(this.playername) || this.playername == "Enter Name")
        {
            if (!string.IsNullOrEmpty(this.mainscrpt.playername))
            {
                this.playername = this.mainscrpt.playername;
            }
        }
    }

    private void OnGUI()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            // Pressing Return, or reaching 10 characters, ends typing and saves the name.
            if ((this.inputName && Input.GetKey(KeyCode.Return)) || this.playername.Length > 9)
            {
                this.inputName = false;
                PlayerPrefs.SetString("Player Name", this.playername);
            }
            if (this.inputName && this.inputTimer < Time.time && !string.IsNullOrEmpty(Input.inputString))
            {
                foreach (char c in Input.inputString)
                {
                    // Backspace removes the last character, and Max keeps the cut from going past
                    // an empty string.
                    this.playername = c != '\b' ? this.playername + c : this.playername.Substring(0, Mathf.Max(0, this.playername.Length - 1));
                }
                this.inputTimer = Time.time + 0.0001f;
            }
            // Any key press also saves, so the stored name follows each keystroke.
            if (Input.anyKeyDown)
            {
                PlayerPrefs.SetString("Player Name", this.playername);
            }
        }
    }

    private void Update()
    {
        // Comparing against _name makes these updates run once per change.
        if (this._name != this.playername)
        {
            this._name = this.playername;
            this.nameText.text = this.playername;
            this.mainscrpt.playername = this.playername;
            XP.UpdatePlayerName();
        }
        if (this.keyboard != null)
        {
            // Keyboard text is cut to 10 characters while editing.
            if (this.keyboard.text.Length > 10)
            {
                this.keyboard.text = this.keyboard.text.Substring(0, 10);
            }
            string text = this.keyboard.text;
            if (this.keyboard.done)
            {
                this.keyboard = null;
                this.playername = text;
                PlayerPrefs.SetString("Player Name", this.playername);
            }
        }
    }

    private void OnMouseDown()
    {
        // The keyboard opens prefilled with the current name or the prompt, and the name stays
        // cleared until input finishes.
        this.keyboard = TouchScreenKeyboard.Open(!string.IsNullOrEmpty(this.playername) ? this.playername : "Enter Name", TouchScreenKeyboardType.NamePhonePad);
        this.playername = string.Empty;
        this.inputName = true;
    }
}
