/*
 * Shows a rewarded video ad and pays out the reward that was chosen before it: a continue of the
 * ended game, or the Cubos of a shop card. ShowAdContinue or ShowAdCubos sets the static
 * rewardType, then _ShowAd initializes ads if needed, hides the retry box and shows the ad. The
 * result callback reads rewardType only when the ad ends, so the last request decides the reward.
 * An ad that is not finished brings up the retry box instead of a reward.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Soomla.Store;

public class UnityAdsHelper : MonoBehaviour {

    public enum RewardType {
        Continue,
        Cubos
    }

    /// <summary>
    /// Index into Shop.instance.shopitems of the card whose amount is the number of Cubos an ad
    /// pays.
    /// </summary>
    const int adShopCard = 9;

    public static UnityAdsHelper Instance;
    public static RewardType rewardType = RewardType.Continue;

    // the box shown when an ad is skipped or fails: its closeBox.RetryAd shows the ad again
    public GameObject retryBox;

    void Awake() {
        Instance = this;
    }

    public static void InitializeAds() {
        if (!Advertisement.isInitialized) {
            Advertisement.Initialize("", false);
        }
    }

    // a finished ad resumes the game that is over
    public void ShowAdContinue() {
        rewardType = RewardType.Continue;
        _ShowAd();
    }

    // a finished ad gives the Cubos of the shop's ad card
    public void ShowAdCubos() {
        rewardType = RewardType.Cubos;
        _ShowAd();
    }

    private void _ShowAd() {
        InitializeAds();
        retryBox.SetActive(false);
        ShowOptions options = new ShowOptions();
        options.resultCallback = _HandleShowResult;
        Advertisement.Show("rewardedVideoZone", options);
    }

    private void _HandleShowResult(ShowResult result) {
        if (result != ShowResult.Finished) {
            Debug.Log("Ad " + result + ", offering a retry.");
            retryBox.SetActive(true);
            return;
        }
        // Only a finished ad counts toward the watched-ads stat and its achievement.
        StatTracker.adsWatched++;
        Achievements.IncrementCheevo("Ads_Watched", (int)StatTracker.adsWatched);
        Analytics.SimpleEvent("Ad Watched", rewardType.ToString());
        if (rewardType == RewardType.Continue) {
            mainScript.instance.StartCoroutine(mainScript.instance.keepPlaying());
        } else {
            int cubos = Shop.instance.shopitems[adShopCard].amount;
            StoreInventory.GiveItem("CurrencyCubo", cubos);
            Shop.UpdateCuboAmount();
            Debug.Log("Ad watched: " + cubos + " Cubos given.");
        }
    }
}
