/*
 * An asset that holds one StageInfo per stage, with its theme assets, meter goal and rewards, plus
 * defaults of 10 substages, 120 moves, 120 time and a 0.1 multiplier.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Stages : ScriptableObject {
	public StageInfo[] stages;
}

[Serializable]
public class StageInfo {
	public string themeName;
	public GameObject themePrefab;
	public AudioClip themeSong;
	public int cubesNeededToFillMeters;
	public int rewardCubos;
	public int rewardXP;
	public int rewardMysteryBoxes;
	public Texture2D mysteryBoxTexture;

	public int substages = 10;
	public int startingMoves = 120;
	public int startingTime = 120;
	public float multiplier = 0.1f;
}
