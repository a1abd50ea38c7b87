/*
 * Fits the HUD, playfield and main camera to the screen's aspect ratio, once at Start and again 3
 * seconds later. The aspect bands do not overlap, so at most one block applies, and aspects of 1.4
 * or less change nothing.
 */
using UnityEngine;

public class fixHud : MonoBehaviour
{
    public Transform rightHudPieces;

    public Transform playfield;

    public float hPos = 2.230875f;

    public float vPos = 2.230875f;

    private void Start()
    {
        this.fixRatio();
        // Invoke finds the method by name, so fixRatio must keep its name.
        base.Invoke("fixRatio", 3f);
    }

    private void fixRatio()
    {
        // Example: 3:2 is 1.5 and falls in this band, while 16:10 is 1.6 and uses the next block.
        if (Camera.main.aspect > 1.4f && Camera.main.aspect < 1.55f)
        {
            base.transform.position = new Vector3(-5.85f, 4.98f, -4.5f);
            // Only x and y move; the playfield keeps its z.
            this.playfield.position = new Vector3(2.89f, 1.58f, this.playfield.position.z);
            Camera.main.orthographicSize = 3.12f;
            Camera.main.transform.position = new Vector3(-1.373754f, 5.022597f, -8.2f);
            this.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        if (Camera.main.aspect >= 1.55f && Camera.main.aspect < 1.63f)
        {
            base.transform.position = new Vector3(-6.124529f, 4.98f, -4.5f);
            this.playfield.position = new Vector3(2.86f, 1.58f, this.playfield.position.z);
            Camera.main.orthographicSize = 3.12f;
            Camera.main.transform.position = new Vector3(-1.336213f, 5.022597f, -8.2f);
            this.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }
        if (Camera.main.aspect >= 1.63f && Camera.main.aspect < 1.7f)
        {
            base.transform.position = new Vector3(-6.129f, 4.98f, -4.5f);
            this.playfield.position = new Vector3(2.98f, 1.58f, this.playfield.position.z);
            Camera.main.orthographicSize = 3.12f;
            Camera.main.transform.position = new Vector3(-1.149974f, 5.022597f, -8.2f);
            this.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }
        if (Camera.main.aspect >= 1.7f && Camera.main.aspect < 1.75)
        {
            base.transform.position = new Vector3(-5.995f, 4.98f, -4.5f);
            this.playfield.position = new Vector3(3.22f, 1.58f, this.playfield.position.z);
            Camera.main.orthographicSize = 3.1f;
            Camera.main.transform.position = new Vector3(-0.9326224f, 5.022597f, -8.2f);
            this.transform.localScale = new Vector3(0.97f, 0.97f, 0.97f);
        }
        // 16:9 is about 1.78 and uses this block at full scale, as do all wider screens.
        if (Camera.main.aspect >= 1.75)
        {
            base.transform.position = new Vector3(-6.225f, 4.98f, -4.5f);
            this.playfield.position = new Vector3(3.29f, 1.58f, this.playfield.position.z);
            Camera.main.orthographicSize = 3.12f;
            Camera.main.transform.position = new Vector3(-0.9080732f, 5.022597f, -8.2f);
            this.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
