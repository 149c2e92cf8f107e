/*
 * Wraps the AdMobAndroid plugin: Start initializes it and registers test devices, and the public
 * methods create, show or hide a top-center banner or request and display an interstitial.
 */
using UnityEngine;

public class p31_admob : MonoBehaviour {

    void Start()
    {
      
        AdMobAndroid.init("YOUR_ADMOB_AD_UNIT_ID");
        AdMobAndroid.setTestDevices(new string[] { "TEST_DEVICE_ID_1", "TEST_DEVICE_ID_2", "TEST_DEVICE_ID_3" });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void create_banner()
    {

        AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50, AdMobAdPlacement.topCenter);

    }
    public void show_banner()
    {
        // Passing false to hideBanner makes the banner visible again.
        AdMobAndroid.hideBanner(false);
    }
    public void hide_banner()
    {
        AdMobAndroid.hideBanner(true);
    }

	//interstitial implementaion
	public void request_interstitial(){
        AdMobAndroid.requestInterstital("YOUR_INTERSTITIAL_ID");


    }

	public void show_interstitial(){
		AdMobAndroid.displayInterstital();
	}



}
