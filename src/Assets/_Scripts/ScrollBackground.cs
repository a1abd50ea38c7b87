/*
 * Scrolls the main texture of this object's material along scrollDirection, starting from the
 * offset it had at start.
 */
using UnityEngine;

public class ScrollBackground : MonoBehaviour {

	private Vector2 savedOffset;
	
	private Vector2 offset;
	public float scrollSpeed = 0.5f;
	
	public Vector2 scrollDirection = Vector2.zero;
	
	void Start()
	{
		savedOffset = renderer.material.GetTextureOffset ("_MainTex");
	}
	
	void Update()
	{
		// The offset comes from total time instead of being accumulated, and Repeat wraps it into
		// 0 to 1; with a zero starting offset, speed 0.5 and direction x 1, 3 s gives 1.5, which
		// wraps to 0.5.
		float x = Mathf.Repeat (savedOffset.x + scrollDirection.x*scrollSpeed*Time.time, 1);
		float y = Mathf.Repeat (savedOffset.y + scrollDirection.y*scrollSpeed*Time.time, 1);
		offset = new Vector2 (x, y);
		
		renderer.material.SetTextureOffset ("_MainTex", offset);
	}
}
