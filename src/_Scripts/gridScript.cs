using UnityEngine;

public class gridScript : MonoBehaviour {

    // row from the top (1..5) and column (1..5) of this cell: mainScript.initGrid puts it at grid[horizontal - 1, vertical - 1]
    public int horizontal;
    public int vertical;
    // cubiNumber of the cube sitting in this cell, -1 when empty
    public int cubiLoaded = -1;

    void OnTriggerStay(Collider other) {
        cubeScript cube = other.GetComponent<cubeScript>();
        if (cube != null) {
            cubiLoaded = cube.cubiNumber;
        }
    }
}
