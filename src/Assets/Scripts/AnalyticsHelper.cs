/*
 * Starts the Unity Analytics SDK when the scene starts, then opens the gate that the static
 * Analytics wrapper checks.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class AnalyticsHelper : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		UnityAnalytics.StartSDK ("YOUR_UNITY_ANALYTICS_PROJECT_ID");
		Analytics.initialized = true;
	}
}
