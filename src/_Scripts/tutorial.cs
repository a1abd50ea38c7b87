using UnityEngine;
using System.Collections;

// Stage 0: shows its steps one after another, demonstrates swipes, then lets the player finish the stage.
public class tutorial : MonoBehaviour {

    // the step texts, in order: turning a cube, matching three, filling the meters, the player's turn
    public GameObject[] steps;

    private Vector3[] startPositions;
    private static readonly string[] directions = { "left", "right", "up", "down" };
    // the demonstration swipes {cube, direction} on the colours mainScript.startTutorial gives the cubes:
    // one that turns a cube and matches nothing, then one that matches three
    private static readonly int[] turnMove = { 15, 0 };
    private static readonly int[] matchMove = { 10, 0 };

    void Start() {
        SaveStartPositions();
        ShowStep(-1);
    }

    private void SaveStartPositions() {
        GameObject[] cubis = mainScript.instance.cubiArray;
        startPositions = new Vector3[cubis.Length];
        for (int i = 0; i < cubis.Length; i++) {
            startPositions[i] = cubis[i].transform.position;
        }
    }

    public void HideTutorial() {
        StopAllCoroutines();
        ShowStep(-1);
    }

    // puts every cube back where the scene had it
    public void resetCubis() {
        if (startPositions == null) {
            SaveStartPositions();
        }
        GameObject[] cubis = mainScript.instance.cubiArray;
        for (int i = 0; i < cubis.Length; i++) {
            iTween.Stop(cubis[i]);
            cubis[i].transform.position = startPositions[i];
            cubis[i].transform.eulerAngles = Vector3.zero;
        }
    }

    public void StartTut() {
        StopAllCoroutines();
        StartCoroutine(_Tutorial());
    }

    private void ShowStep(int step) {
        for (int i = 0; i < steps.Length; i++) {
            steps[i].SetActive(i == step);
        }
    }

    private IEnumerator _WaitForCubes() {
        yield return new WaitForSeconds(1f);
        while (mainScript.instance.beingDestroyed || !mainScript.instance.canInteract) {
            yield return null;
        }
    }

    private IEnumerator _Tutorial() {
        mainScript main = mainScript.instance;
        yield return StartCoroutine(_WaitForCubes());
        // turning a cube
        ShowStep(0);
        yield return new WaitForSeconds(2f);
        main.tutorialSwipe(directions[turnMove[1]], main.cubiArray[turnMove[0]]);
        yield return StartCoroutine(_WaitForCubes());
        // matching three
        ShowStep(1);
        yield return new WaitForSeconds(2f);
        main.tutorialSwipe(directions[matchMove[1]], main.cubiArray[matchMove[0]]);
        yield return StartCoroutine(_WaitForCubes());
        // filling the meters
        ShowStep(2);
        yield return new WaitForSeconds(3f);
        // the player's turn
        ShowStep(3);
        main.roundComplete = false;
        main.canPlay = true;
        yield return new WaitForSeconds(3f);
        ShowStep(-1);
        // until the stage is complete; leaving for the menu hides the tutorial and ends this
        while (main.playingTut && !main.roundComplete) {
            yield return null;
        }
        if (main.playingTut) {
            PlayerPrefs.SetString("tutPlayed", "True");
            main.completedTut = true;
        }
    }
}
