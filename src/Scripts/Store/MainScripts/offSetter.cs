/*
 * Scrolls this renderer's main texture sideways at a slowly rising speed and ping-pongs its tint
 * between two colors, picking a new random color for whichever end the blend has just left.
 */
using UnityEngine;

public class offSetter : MonoBehaviour {
	float offset;
	public float scrollSpeed = 0.5f;
	public Color color1;
	public Color color2;
	public float colorTimer;
	bool goingUp = false;

void Update() {
	offset += Time.deltaTime * scrollSpeed * 0.125f;
	scrollSpeed += Time.deltaTime * 0.001f;

	// At scrollSpeed 0.5 the timer moves by 1 per second, so each sweep takes about a second.
	if(!goingUp) {
		colorTimer += Time.deltaTime * scrollSpeed * 2;
		if(colorTimer > 1f) {
			goingUp = true;
			color1 = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
		}
	}
	if(goingUp) {
		colorTimer -= Time.deltaTime * scrollSpeed * 2;
		if(colorTimer < 0f) {
			goingUp = false;
			color2 = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
		}
	}
	renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
	Color _colorLerp = Color.Lerp(color1, color2, colorTimer);
	renderer.material.SetColor("_Color", _colorLerp);
}
}
