/*
 * Holds text and a tint colour. SetText only stores the text, while SetColorTint also recolours
 * the material of an attached renderer, if there is one.
 */
using UnityEngine;

public class SpriteFont : MonoBehaviour {

    public string text = "";
    public Color colorTint = Color.white;

    public void SetText(string newText) {
        text = newText;
    }

    public void SetColorTint(Color tint) {
        colorTint = tint;
        Renderer rend = GetComponent<Renderer>();
        if (rend != null) {
            rend.material.color = tint;
        }
    }
}
