/*
 * Pulses an Image between two colors; it falls back to the Image on the same object, and removes
 * itself if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class LerpColor : MonoBehaviour {

	public Image image;
	public Color32 color1 = Color.white;
	public Color32 color2 = Color.red;
	public float lerpSpeed = 5f;

	void Start()
	{
		if(image == null)
		{
			image = GetComponent<Image>();
			if(image == null)
			{
				Debug.LogWarning("No image to lerp colors. Removing this component.", gameObject);
				enabled = false;
				Destroy(this);	// Save some computing power.
			}
		}
	}

	void Update()
	{
		// PingPong gives a triangle wave from 0 to 1 and back, and lerpSpeed is seconds per half
		// cycle, so 5 means 5 s toward color2 and 5 s back.
		image.color = Color.Lerp(color1, color2, Mathf.PingPong(Time.time / lerpSpeed, 1));
	}
}
