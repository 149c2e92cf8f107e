/*
 * Wraps the ChartboostAndroid plugin: Start initializes it, and the public methods cache and show
 * an interstitial at the ItemStore location or the more-apps page.
 */
using UnityEngine;

public class p31_chartboost : MonoBehaviour {


    private void Start()
    {
        ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
    }

    private void Update()
    {
    }

    public void cache_chartboost_interstitial()
    {
        ChartboostAndroid.cacheInterstitial(CBLocation.ItemStore);
    }
    public void show_chartboost_interstitial()
    {
        ChartboostAndroid.showInterstitial(CBLocation.ItemStore);
    }

	/// <summary>
	/// True only when an ItemStore interstitial is already cached, so it can be checked before
	/// show_chartboost_interstitial.
	/// </summary>
	public bool are_interstitial_ready(){

		if(ChartboostAndroid.hasCachedInterstitial(CBLocation.ItemStore))
		{
			return true;
		}

		return false;

	}



    public void cache_chartboost_more_apps()
    {
        ChartboostAndroid.cacheMoreApps();
    }
    public void show_chartboost_more_apps()
    {
        if (ChartboostAndroid.hasCachedMoreApps())
        {
            ChartboostAndroid.showMoreApps();
        }
    }
   
}
