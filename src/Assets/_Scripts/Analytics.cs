/*
 * A static wrapper around Unity Analytics that drops every call until initialized is true, which
 * AnalyticsHelper sets after starting the SDK. Besides plain pass-throughs for events and
 * transactions, it offers a one-value event helper and a first-interaction event sent once per
 * run.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

public static class Analytics {
	public static bool initialized = false;
	private static bool _firstInteraction = true;
	
	public static void FirstInteraction(string interaction)
	{
		if(initialized == false) return;
		// The flag lives only in memory, so each new launch reports again; calls made before
		// initialization return early and do not use it up.
		if(_firstInteraction == false) return;
		
		Event("FirstInteraction",  new Dictionary<string, object>
		                           {
			{interaction, 1}
		});
		
		_firstInteraction = false;
	}
	
	public static void SimpleEvent(string eventName, object eventValue)
	{
		if(initialized == false) return;
		// The value is wrapped in a one-entry dictionary keyed by the event name itself.
		UnityAnalytics.CustomEvent(eventName,  new Dictionary<string, object>
		                           {
			{eventName, eventValue}
		});
	}
	
	public static void Event(string eventName, Dictionary<string, object> eventData)
	{
		if(initialized == false) return;
		UnityAnalytics.CustomEvent(eventName, eventData);
	}

	public static void Transaction(string productID, decimal amount, string currency)
	{
		if(initialized == false) return;
		UnityAnalytics.Transaction(productID, amount, currency);
	}
	
	/// <summary>
	/// This overload also forwards the store receipt and its signature.
	/// </summary>
	public static void Transaction(string productID, decimal amount, string currency, string receiptData, string signature)
	{
		if(initialized == false) return;
		UnityAnalytics.Transaction(productID, amount, currency, receiptData, signature);
	}
}
