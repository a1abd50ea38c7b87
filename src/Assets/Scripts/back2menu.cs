/*
 * Handles leaving a game for the menu. Clicking a cube that slides in during play, or pressing
 * Escape, starts a coroutine that hides the cube, wipes the screen with a squared fader,
 * cross-fades the music and swaps which camera is in front. ShowCube and HideCube animate the cube
 * with iTween and set _hidden, which the exit coroutine checks unless it is forced. The _stopping
 * flag blocks a second exit sequence while one is running. All game state is read from and written
 * to the shared mainScript.
 */
using System.Collections;
using ScreenFaderComponents.Enumerators;
using UnityEngine;

public class back2menu : MonoBehaviour
{
    private bool _stopping;
    private bool _hidden = true;
    public Camera playCam;
    public Camera menuCam;
    public mainScript _mainScrpt;

    private void Update()
    {
        // Escape acts only mid-game. On the get-ready screen it stops play unless the round is
        // already complete; anywhere else it acts like a click on the cube.
        if (Input.GetKeyDown(KeyCode.Escape) && this._mainScrpt.gameInProgress)
        {
            if (this._mainScrpt.showingGetReadyScreen)
            {
                if (this._mainScrpt.roundComplete)
                {
                    return;
                }
                this._mainScrpt.stopPlay();
            }
            else
            {
                this.OnMouseDown();
            }
        }
    }

    public void ShowCube()
    {
        // The cube rises and turns upright over 2 seconds after a 3 second delay, so the whoosh at
        // 4 seconds lands midway through the motion.
        iTween.MoveTo(base.gameObject, iTween.Hash("y", 2.55f, "time", 2, "easetype", "easeInOutCubic", "delay", 3));
        iTween.RotateTo(base.gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 0f), "time", 2, "easetype", "easeOutBounce", "delay", 3));
        StartCoroutine(this._PlayWhooshCoroutine(this._mainScrpt.soundFx[11], 4f));
        this._hidden = false;
    }

    public void HideCube()
    {
        // Drops and tips the cube away at once, and plays the whoosh immediately.
        iTween.MoveTo(base.gameObject, iTween.Hash("y", -7f, "time", 2, "easetype", "easeInOutCubic"));
        iTween.RotateTo(base.gameObject, iTween.Hash("rotation", new Vector3(270f, 0f, 0f), "time", 2, "easetype", "easeOutBounce", "delay", 0));
        StartCoroutine(this._PlayWhooshCoroutine(this._mainScrpt.soundFx[12], 0f));
        this._hidden = true;
    }

    private IEnumerator _PlayWhooshCoroutine(AudioClip sound, float delay)
    {
        yield return new WaitForSeconds(delay);
        cAudio.PlayOneShot("SFX", sound, 1f);
        yield break;
    }

    public void triggerOnMouseDown()
    {
        this.OnMouseDown();
    }

    /// <summary>
    /// Unity calls this when the collider is clicked; it starts the unforced exit.
    /// </summary>
    public void OnMouseDown()
    {
        base.StartCoroutine(this.OnMouseDown(false, false));
    }

    public void OnMouseDownGRS(bool force)
    {
        base.StartCoroutine(this.OnMouseDown(force, true));
    }

    public IEnumerator OnMouseDown(bool force, bool getReadyScreen = false)
    {
        // Ignored while an exit is already running, or while the cube is hidden unless the call is
        // forced.
        if (this._stopping || (this._hidden && !force))
        {
            yield break;
        }
        this._stopping = true;
        // Proceeds when interaction is allowed, or when play has stopped because the game is over;
        // otherwise only the flag is reset.
        if (this._mainScrpt.canInteract || (!this._mainScrpt.canPlay && this._mainScrpt.gameOver))
        {
            this.HideCube();
            if (this._mainScrpt.playingTut)
            {
                this._mainScrpt.tutScrpt.HideTutorial();
            }
            if (getReadyScreen)
            {
                this._mainScrpt.onGRscreen = false;
            }
            // Waits out the 2 second cube tween before the wipe starts.
            yield return new WaitForSeconds(2f);
            cAudio.PlayOneShot("SFX", this._mainScrpt.soundFx[8], 1f);
            if (this._mainScrpt.canPlay)
            {
                cAudio.PlayOneShot("SFX", this._mainScrpt.soundFx[11], 0.5f);
            }
            this._mainScrpt.screenWipe.SetActive(true);
            Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_DOWN);
            Fader.Instance.FadeIn(2f);
            yield return new WaitForSeconds(2f);
            cAudio.PlayOneShot("SFX", this._mainScrpt.soundFx[8], 0.5f);
            this._mainScrpt.CrossFade(this._mainScrpt.theme_AS, this._mainScrpt.menu_AS, 2f);
            // Polls every frame until the fader reports InEnd, so the camera swap happens while
            // the screen is fully covered.
            while (Fader.Instance.State != FadeState.InEnd)
            {
                yield return 0;
            }
            // Puts the menu camera in front (positive depth) and the play camera behind;
            // disableCam reacts to the sign of the depth.
            this.menuCam.depth = 1f;
            this.playCam.depth = -1f;
            this._mainScrpt.canPlay = false;
            this._mainScrpt.cubeMenu.SetActive(true);
            this._mainScrpt.showingGetReadyScreen = false;
            yield return new WaitForSeconds(0.5f);
            Fader.SetupAsSquaredFader(16, SquaredScreenFader.Direction.VERTICAL_UP);
            Fader.Instance.FadeOut(2f);
            yield return new WaitForSeconds(2f);
            // Waits for OutEnd before moving the bonus and clearing the fader and the wipe.
            while (Fader.Instance.State != FadeState.OutEnd)
            {
                yield return 0;
            }
            iTween.MoveTo(this._mainScrpt.bonus.transform.parent.gameObject, iTween.Hash("y", 20.78189f, "time", 6));
            Fader.Instance.StopAllFadings();
            this._mainScrpt.screenWipe.SetActive(false);
        }
        // Reset on every path past the guard so the next exit can start.
        this._stopping = false;
        yield break;
    }
}
