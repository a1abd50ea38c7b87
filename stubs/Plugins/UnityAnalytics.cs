// Stand-in for Unity Analytics (UnityEngine.Cloud.Analytics.UnityAnalytics): every event is written to the log;
// nothing is sent anywhere.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string projectId)
        {
            Record("StartSDK " + projectId);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            Record("CustomEvent " + customEventName + " {" + data + "}");
        }

        public static void Transaction(string productId, decimal amount, string currency)
        {
            Transaction(productId, amount, currency, null, null);
        }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Record("Transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency + (receiptPurchaseData == null ? "" : " receipt"));
        }

        static void Record(string e)
        {
            Debug.Log("Analytics: " + e);
        }
    }
}
