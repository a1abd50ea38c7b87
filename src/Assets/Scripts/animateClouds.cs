/*
 * Scrolls the material's main texture sideways by 0.005 offset units per second.
 */
using UnityEngine;

public class animateClouds : MonoBehaviour
{
    private float offset;

    private void Update()
    {
        this.offset += 0.005f * Time.deltaTime;
        this.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(this.offset, 0f));
    }
}
