/*
 * Backs a dialog: closeThis hides the dialog's object, and RetryAd shows the ad again for the
 * current reward type and does nothing for other types.
 */
using UnityEngine;

public class closeBox : MonoBehaviour
{
    public void closeThis()
    {
        base.gameObject.SetActive(false);
    }

    public void RetryAd()
    {
        if (UnityAdsHelper.rewardType == UnityAdsHelper.RewardType.Continue)
        {
            UnityAdsHelper.Instance.ShowAdContinue();
        }
        else if (UnityAdsHelper.rewardType == UnityAdsHelper.RewardType.Cubos)
        {
            UnityAdsHelper.Instance.ShowAdCubos();
        }
    }
}
