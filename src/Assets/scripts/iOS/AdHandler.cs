/*
 * Gates an action behind a coin, a rechargeable coin or an interstitial ad, and passes
 * rewarded-video completions on to the SiegeManager. insert and insertRechargable spend a stored
 * coin and run the action at once. With no coin left, showAd shows an interstitial and holds the
 * action in doOnClose until an ad callback reaches completeInterstitial. didMethodAlready is reset
 * at the start of each insert call and keeps the action from running twice. init loads the
 * balances and the option chance from ObscuredPrefs; until it runs, they stay at the zeros set in
 * Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security;
using Heyzap;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdHandler : MonoBehaviour 
{
    public SiegeManager manager;

    ObscuredInt coins = 0;
    bool iAdLoaded = false;

    ObscuredInt rechargeableCoins = 0;

    Action doOnClose;

    bool didMethodAlready = false;
    public bool showingAd = false;
    public bool showingiAd = false;
    public bool showingChartBoost = false;
    private bool appLovinRewardedVideoAvailable = false;
    public bool justShowedRewarded = false;

    float option = 0f;
    public bool displayingAd = false;

    // Use this for initialization
    void Awake () 
    {
        didMethodAlready = false;
        showingAd = false;
        showingiAd = false;
        showingChartBoost = false;
        appLovinRewardedVideoAvailable = false;

        coins = 0;
        rechargeableCoins = 0;
        option = 0f;
        iAdLoaded = false;

        HZIncentivizedAd.Fetch ();

    }

    public void init()
    {
        // Works only before the game starts, so a later call leaves the balances and listeners as
        // they were.
        if (!manager.gameStarted)
        {
            coins = ObscuredPrefs.GetInt("coins", 3);
            rechargeableCoins = ObscuredPrefs.GetInt("rechargeableCoins", 2);

            option = ObscuredPrefs.GetFloat("option", .1f);

            iAdLoaded = false;

            HZInterstitialAd.AdDisplayListener listener =
             delegate(string adState, string adTag)
            {
                Debug.Log("[Zalmevel] ADDDDDD EVVVENNNNNTTTTTTTTTTT: " + adState);
                // completeInterstitial runs before showingAd is cleared, because it refills coins
                // only while showingAd is still true.
                if (adState.Equals("hide"))
                {
                    completeInterstitial();
                    showingAd = false;
                }
                if (adState.Equals("failed"))
                {
                    completeInterstitial();
                    showingAd = false;
                }
            };

            HZIncentivizedAd.AdDisplayListener listener2 =
             delegate(string adState, string adTag)
            {
        if (adState.Equals("incentivized_result_complete"))
        {
            // The user has watched the entire video and should be given a reward.
            completedVideoAd();
            showingAd = false;
        }
        if (adState.Equals("incentivized_result_incomplete"))
        {
            // The user did not watch the entire video and should not be given a reward.
        }
        // Retries the fetch so that a rewarded video can become available later.
        if (adState.Equals("fetch_failed"))
        {
            HZIncentivizedAd.Fetch();
        }
            };
            
            HZInterstitialAd.SetDisplayListener(listener);
            HZIncentivizedAd.SetDisplayListener(listener2);

            // Initialize the Heyzap SDK
            HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

            HZIncentivizedAd.Fetch();
            HZInterstitialAd.Fetch();
        }

    }

    void InterstitialAdDidLoadAction()
    {
        iAdLoaded = true;
    }

    public void showVideoAd()
    {
        // Fetches the next video right after showing one, so another is loading for the next
        // request.
        if (HZIncentivizedAd.IsAvailable ()) {
            // A video ad is ready to be shown!
            HZIncentivizedAd.Show ();
            HZIncentivizedAd.Fetch ();
        }
    }

    public bool isVideoAdAvailable()
    {
        return HZIncentivizedAd.IsAvailable ();
    }

    private void completedVideoAdAdColony(bool ad_shown)
    {
        if (ad_shown)
        {
            completedVideoAd();
        }
    }

    private void completedVideoAd()
    {
        justShowedRewarded = true;
        manager.completedVideoAd();
    }

    public void insertRechargable(Action doNext)
    {
        didMethodAlready = false;
        // Spends one rechargeable coin and saves the new count before running the action.
        // completeInterstitial refills this pool to 2 once it reaches 0.
        if (rechargeableCoins > 0) 
        {
	        rechargeableCoins--;
            ObscuredPrefs.SetInt("rechargeableCoins", rechargeableCoins);
            ObscuredPrefs.Save();

            if (!didMethodAlready)
            {
                doNext();
            }
            didMethodAlready = true;
        }
        else
        {
            showAd(doNext);
        }
    }

    public void insert(Action doNext)
    {
        didMethodAlready = false;
        Debug.Log("[Zalmevel] Insert rechargable,,, what?");
        if (coins > 0) 
        {
            Debug.Log("[Zalmevel] coin?? : " + coins);
            coins--;
            ObscuredPrefs.SetInt("coins", coins);
            ObscuredPrefs.Save();

            if (!didMethodAlready)
            {
                doNext();
            }
            didMethodAlready = true;
        }
        else
        {
            Debug.Log("[Zalmevel] SHOW ADDDDDDD");
            showAd(doNext); 
        }
    }

	public void reShowAd()
	{
		Debug.Log ("[Zalmevel] reshow");
	}
		
    private void showAd(Action doNext)
    {
        // Before the game starts, an available interstitial is shown and the action waits in
        // doOnClose; if none is available, the action runs now. After the game starts, no ad is
        // shown and the action runs once.
        if (!manager.gameStarted)
        {
            if (HZInterstitialAd.IsAvailable ())
            {
                showingAd = true;
                HZInterstitialAd.Show ();
                doOnClose = doNext;
            }
            else
            {
                doNext();
            }
        }
        else
        {
                
            if (!didMethodAlready)
            {
                doNext();
            }
            didMethodAlready = true;
        }
    }

    void completeInterstitial()
    {
        
        if (showingAd)
        {
            Debug.Log("complete");
            // After an interstitial, an empty rechargeable pool refills to 2. Otherwise, with no
            // coins, a coin is granted with chance option. option then drops by 0.2 and is clamped
            // at 0, so 0.1 becomes 0. A failed roll sets option to 0. Once option is 0 no coin is
            // granted, since Random.value is never below 0.
            if (rechargeableCoins <= 0)
            {
                rechargeableCoins = 2;
                ObscuredPrefs.SetInt("rechargeableCoins", rechargeableCoins);
                ObscuredPrefs.Save();
            }
            else if (coins <= 0)
            {
                if (UnityEngine.Random.value < option)
                {
                    coins = 1;
                    ObscuredPrefs.SetInt("coins", coins);
                    ObscuredPrefs.Save();

                    option -= .2f;

                    if (option < 0f)
                    {
                        option = 0f;
                    }

                    ObscuredPrefs.SetFloat("option", option);
                }
                else
                {
                    option = 0f;
                    ObscuredPrefs.SetFloat("option", option);
                }
            }
        }

        // Requests an iAd interstitial through iAdBannerController whenever none is marked as
        // loaded.
        if (!iAdLoaded)
        {
            iAdBannerController.instance.LoadInterstitialAd();
        }

        // doOnClose is called here without a null check, so this path expects showAd to have
        // stored an action first.
        if (!didMethodAlready)
        {
            Debug.Log("[Zalmevel] doing on close!");
            doOnClose();
        }
        else
        {
            Debug.Log("[Zalmevel] doing on close?");
        }
        didMethodAlready = true;
    }

    //--------------------------------------
    //  Interstitials FUNCTIONS
    //--------------------------------------

    public void InterstitialDidFailWithErrorAction()
    {
        // Acts only while an iAd interstitial is flagged as showing. It requests a new ad and
        // still runs the pending action, so the flow continues after a failed ad.
        if (showingiAd)
        {
            iAdBannerController.instance.LoadInterstitialAd();
            if (!didMethodAlready)
            {
				if (doOnClose != null) {
					doOnClose ();
				}
            }
            didMethodAlready = true;

            iAdLoaded = false;
            showingAd = false;
        }
    }

    /// <summary>
    /// Both ad paths finish through completeInterstitial, so coin refills and the pending action
    /// happen the same way for either.
    /// </summary>
    public void InterstitialAdDidFinishAction()
    {
        if (showingiAd)
        {
            completeInterstitial();

            showingAd = false;
            showingiAd = false;
        }
        else if (showingAd)
        {
            completeInterstitial();
            showingAd = false;
        }

        if (showingChartBoost)
        {
            showingChartBoost = false;
        }
    }
}
