using UnityEngine;
using System.Collections;

// Stage 0: shows its steps one after another, demonstrates swipes, then lets the player finish the stage.
public class tutorial : MonoBehaviour {

    // the step texts, in order: turning a cube, matching three, filling the meters, the player's turn
    public GameObject[] steps;

    private Vector3[] startPositions;
    private static readonly string[] directions = { "left", "right", "up", "down" };
    // the world side whose colour a swipe brings to the front (the front looks at -z)
    private static readonly Vector3[] comesFrom = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 1, 0) };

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
        int[] move = FindMove(true);
        if (move != null) {
            main.tutorialSwipe(directions[move[1]], main.cubiArray[move[0]]);
        }
        yield return StartCoroutine(_WaitForCubes());
        // matching three
        ShowStep(1);
        yield return new WaitForSeconds(2f);
        move = FindMove(false);
        if (move != null) {
            main.tutorialSwipe(directions[move[1]], main.cubiArray[move[0]]);
        }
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

    // A swipe {cube, direction}: with setup, one that makes no match but after which another swipe does;
    // otherwise one that makes a match. null when there is none.
    private int[] FindMove(bool setup) {
        GameObject[] cubis = mainScript.instance.cubiArray;
        int n = Mathf.RoundToInt(Mathf.Sqrt(cubis.Length));
        int[,] cell = new int[n, n];
        int[,] colors = new int[n, n];
        float[] xs = new float[cubis.Length], ys = new float[cubis.Length];
        for (int i = 0; i < cubis.Length; i++) {
            xs[i] = cubis[i].transform.position.x;
            ys[i] = cubis[i].transform.position.y;
        }
        System.Array.Sort(xs);
        System.Array.Sort(ys);
        for (int i = 0; i < cubis.Length; i++) {
            int col = System.Array.BinarySearch(xs, cubis[i].transform.position.x) / n;
            int row = System.Array.BinarySearch(ys, cubis[i].transform.position.y) / n;
            cell[col, row] = i;
            colors[col, row] = ColorAt(cubis[i].transform, new Vector3(0, 0, -1));
        }
        return Search(colors, cubis, cell, setup, -1, -1);
    }

    private static int[] Search(int[,] colors, GameObject[] cubis, int[,] cell, bool setup, int skipCol, int skipRow) {
        int n = colors.GetLength(0);
        for (int col = 0; col < n; col++) {
            for (int row = 0; row < n; row++) {
                for (int d = 0; d < directions.Length; d++) {
                    if (col == skipCol && row == skipRow) {
                        continue;
                    }
                    int old = colors[col, row];
                    colors[col, row] = ColorAt(cubis[cell[col, row]].transform, comesFrom[d]);
                    bool found = Matches(colors, col, row);
                    if (setup) {
                        found = !found && Search(colors, cubis, cell, false, col, row) != null;
                    }
                    colors[col, row] = old;
                    if (found) {
                        return new int[] { cell[col, row], d };
                    }
                }
            }
        }
        return null;
    }

    // three or more of the colour at [col, row] in its row or its column
    private static bool Matches(int[,] colors, int col, int row) {
        int n = colors.GetLength(0);
        int c = colors[col, row];
        int a = col, b = col;
        while (a > 0 && colors[a - 1, row] == c) a--;
        while (b < n - 1 && colors[b + 1, row] == c) b++;
        if (b - a >= 2) {
            return true;
        }
        a = b = row;
        while (a > 0 && colors[col, a - 1] == c) a--;
        while (b < n - 1 && colors[col, b + 1] == c) b++;
        return b - a >= 2;
    }

    // The colour of the cube's side facing the world direction. The sides by colour (as mainScript.fixPlaneRotation
    // and cubeScript.SetCubeColor have them): 0 -x, 1 +x, 2 +z, 3 +y, 4 -y, 5 -z in the cube's own axes.
    private static int ColorAt(Transform cubi, Vector3 worldDirection) {
        Vector3 e = cubi.eulerAngles;
        // undo the rotation: Unity turns by z, then x, then y
        Vector3 v = Turn(Turn(Turn(worldDirection, 1, -e.y), 0, -e.x), 2, -e.z);
        if (v.x < -0.5f) return 0;
        if (v.x > 0.5f) return 1;
        if (v.z > 0.5f) return 2;
        if (v.y > 0.5f) return 3;
        if (v.y < -0.5f) return 4;
        return 5;
    }

    // v turned about axis 0 (x), 1 (y) or 2 (z) by a multiple of 90 degrees
    private static Vector3 Turn(Vector3 v, int axis, float degrees) {
        int quarter = ((Mathf.RoundToInt(degrees / 90f) % 4) + 4) % 4;
        int cos = quarter == 0 ? 1 : (quarter == 2 ? -1 : 0);
        int sin = quarter == 1 ? 1 : (quarter == 3 ? -1 : 0);
        if (axis == 0) {
            return new Vector3(v.x, v.y * cos - v.z * sin, v.y * sin + v.z * cos);
        }
        if (axis == 1) {
            return new Vector3(v.x * cos + v.z * sin, v.y, -v.x * sin + v.z * cos);
        }
        return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
    }
}
