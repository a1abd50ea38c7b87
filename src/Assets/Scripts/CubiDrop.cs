/*
 * Drops the splash cubes shortly after start, and lets EndSplash finish every drop through the
 * static Instance that OnEnable sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CubiDrop : MonoBehaviour
{
	public static CubiDrop Instance;
	public List<SplashCubi> cubis = new List<SplashCubi>();

	void OnEnable()
	{
		Instance = this;
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(0.1f);
		foreach (SplashCubi cubi in cubis)
		{
			// A cube at local y 2 gets a value between 7 and 8, so height and a random part
			// stagger the drops.
			cubi.DropDown(5f + cubi.transform.localPosition.y + Random.value);
		}
	}

	public static void EndSplash()
	{
		foreach (SplashCubi cubi in Instance.cubis)
		{
			cubi.FinishDrop();
		}
	}
}
